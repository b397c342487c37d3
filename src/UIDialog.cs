/*
 * Gives a dialog component an OnDone callback that a caller sets to learn when it finishes.
 */
using UnityEngine;
using System;

public class UIDialog : MonoBehaviour
{
	public Action OnDone;
}
