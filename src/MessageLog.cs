/*
 * Keeps a singleton queue of timed log lines plus a separate list of status lines. Lines are
 * appended through the static helpers and announced to OnNewMessage listeners. Update drops the
 * oldest line once its lifetime has passed, and the lifetime shortens as the queue grows. OnGUI
 * fades and collapses the oldest line while drawing the rest below it, and draws status lines at
 * fixed centred positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LogMessage
{
	public float Time;
	public string Text;
	public Color Color;
}

public class MessageLog : MonoBehaviour
{
	public static MessageLog Instance;

	public int DrawOrder;
	public float Lifetime;
	public float FadeStart;
	public float LifetimeFadeRate = 0.3f;

	public Vector2 Position;
	public float LineHeight;
	public float LineSpacing;

	float						m_lastMsgTime;

	// New messages are placed at the end
	List<LogMessage> m_messages = new List<LogMessage>();
	List<LogMessage> m_statusMessages;

	public static void AddMessage(string text)
	{
		MessageLog.AddMessage(text, Color.white);
	}

	public static void AddMessage(string text, Color color)
	{
		// Calls made with no live instance are dropped. The status helpers below do not make this
		// check.
		if (Instance)
		{
			Instance.AddNewMessage(text, color);
		}
	}

	public static void SetStatus(string status)
	{
		Instance.SetStatusText(new List<string> { status }, Color.white);
	}

	public static void SetStatus(List<string> status)
	{
		Instance.SetStatusText(status, Color.white);
	}

	public static void SetStatus(string status, Color color)
	{
		Instance.SetStatusText(new List<string> { status }, color);
	}

	public static void ClearStatus()
	{
		Instance.ClearStatusText();
	}

	public static void ClearMessages()
	{
		Instance.m_messages.Clear();
	}

	public event Action<LogMessage> OnNewMessage;

	public void AddNewMessage(string text, Color color)
	{
		// The timer restarts only when the queue was empty; otherwise the head keeps its running
		// age.
		if (m_messages.Count == 0)
			m_lastMsgTime = Time.time;

		// Text is stored with its colour already applied through GameUI.FormatColor.
		LogMessage message = new LogMessage { Time = Time.time, Text = GameUI.FormatColor(text, color), Color = color };

		m_messages.Add(message);

		if (OnNewMessage != null)
		{
			OnNewMessage(message);
		}
	}

	public void SetStatusText(List<string> msg, Color color)
	{
		// Replaces the whole status list rather than appending to it.
		m_statusMessages = new List<LogMessage>();

		foreach (string m in msg)
		{
			m_statusMessages.Add(new LogMessage { Time = Time.time, Text = m, Color = color });
		}
	}

	public void ClearStatusText()
	{
		m_statusMessages = null;
	}

	void Awake()
	{
		// A second MessageLog destroys its own object, so the first instance stays the singleton.
		if (null != Instance)
		{
			Destroy(gameObject);
			return;
		}

		m_messages = new List<LogMessage>();
		Instance = this;
	}

	float GetLifetime()
	{
		// More than two queued lines shorten each lifetime. For example, Lifetime 6, rate 0.3 and
		// 5 lines give 6 / 1.9, about 3.16 s.
		return Lifetime / (1 + Mathf.Max(0, m_messages.Count - 2) * LifetimeFadeRate);
	}

	float GetFadeStart()
	{
		return GetLifetime() * 0.5f;
	}

	void Update()
	{
		// Remove expired messages
		if (m_messages.Count > 0)
		{
			// Removes at most one line per frame and restarts the timer for the new head.
			if (Time.time - m_lastMsgTime >= GetLifetime())
			{
				m_messages.RemoveAt(0);
				m_lastMsgTime = Time.time;
			}
		}
	}

	void OnGUI()
	{
		GameUI.Setup();

		GUI.depth = DrawOrder;

		Vector2 pos = Position;

		for (int i = 0; i < m_messages.Count; i++)
		{
			LogMessage msg = m_messages[i];

			float alpha = 1f;
			float size = LineSpacing;

			// Fade out the top message
			if (i == 0)
			{
				// Alpha is 1 until the fade start, then falls linearly to 0 at the lifetime, and
				// the row height shrinks with it so the lines below slide up.
				alpha = 1.0f - Mathf.Clamp01((Time.time - m_lastMsgTime - GetFadeStart()) / (GetLifetime() - GetFadeStart()));
				size *= alpha;
			}

			// Draw new line
			pos.y += size;

			// Adjust alpha.

			GUI.color = new Color(1, 1, 1, alpha);

			GameUI.Label(new Rect(pos.x, pos.y, 320, LineHeight), msg.Text);
		}

		GUI.color = Color.white;

		// Status messages are static.
		if (m_statusMessages != null)
		{
			float yPos = 120;

			// In battle the status block is raised so that it ends at 184.
			if (Game.CurrentMode == GameMode.Adventure && TurnManager.Instance.Mode == TurnManager.TurnModes.Battle)
				yPos = 184 - LineSpacing * m_statusMessages.Count;

			foreach (LogMessage msg in m_statusMessages)
			{
				GameUI.CenteredLabel(160, yPos, msg.Text);
				yPos += LineSpacing;
			}
		}
	}
}
