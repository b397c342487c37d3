/*
 * Shows the full message history, newest first, in a scrolling list. Start copies the dungeon
 * history and subscribes to MessageLog so new lines are inserted at the top; OnDestroy
 * unsubscribes. Row measurements are kept between frames through the GameUIEx cache callbacks. A
 * click outside MouseRect calls OnDone and destroys the dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MessageLogUI : UIDialog
{
	public int GUIDepth;

	public Rect LogRect;
	public Rect MouseRect;

	public HeaderColumn[] Columns;

	private int m_selected = -1;

	List<string> m_log;
	int m_first;

	float[] m_cachedHeights;
	float[] m_cachedOffsets;

	Action<LogMessage> m_onNewMessage;

	void Start()
	{
		m_log = Dungeon.Instance.History.Messages.ConvertAll(l => l.Text);
		m_log.Reverse();

		m_onNewMessage = (LogMessage msg) => { m_log.Insert(0, msg.Text); };
		MessageLog.Instance.OnNewMessage += m_onNewMessage;
	}

	void OnDestroy()
	{
		MessageLog.Instance.OnNewMessage -= m_onNewMessage;
	}

	void OnGUI()
	{
		GUI.depth = GUIDepth;
		GameUI.Setup();

		GameUIEx.DrawListCacheOffsets = true;
		GameUIEx.DrawListCachedHeights = m_cachedHeights;
		GameUIEx.DrawListCachedOffsets = m_cachedOffsets;
		// Stores the measured rows so the next frame can pass them back in.
		GameUIEx.DrawListStoreCache = (heights, offsets) => { m_cachedHeights = heights; m_cachedOffsets = offsets; };

		GameUIEx.DrawList<string>(GameUIEx.ListOptions.Default,
			LogRect, Columns, (h, s) => s, null, m_log, ref m_first, m_selected, null, i => m_selected = i, s => true, null);

		// Close on a click outside the log
		if (!MouseRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
		{
			if (OnDone != null)
				OnDone();
			Destroy(gameObject);
		}
	}
}
