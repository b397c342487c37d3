/*
 * Adds itself and its Range to Dungeon.Jammers in Start, so Dungeon.Instance must already be set.
 */
using UnityEngine;

public class MapJammer : MonoBehaviour
{
	public int Range;

	void Start()
	{
		Dungeon.Instance.Jammers.Add(this);
	}
}
