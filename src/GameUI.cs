/*
 * Draws the game's buttons and labels through Unity's immediate-mode GUI, in coordinates where y
 * counts down from the top. Each button is drawn and tested for a click in the same call, so it
 * reports true only in the frame where mouse button 0 is released over it. Button resets GUI.color
 * to white after drawing, so a pulse or disabled tint affects only that box.
 */
using UnityEngine;

public enum IconTypes
{
	World,
	Move,
	ScrollDown,
	ScrollUp,
	ScrollLeft,
	ScrollRight,
	Cancel,
}

public enum KeyCommand
{
	Cancel,
}

public class ButtonInfo
{
	public string Text;
	public IconTypes Icon;
}

// The game's widgets on a 320 x 240 screen
public static class GameUI
{
	public enum ButtonOptions
	{
		None,
		Pulse,
	}

	public const float ButtonWidth = 32;
	public const float ButtonHeight = 16;
	public const float ButtonSpacing = 4;

	public static ButtonInfo CancelButton = CreateButtonInfo("Cancel", IconTypes.Cancel);

	/// <summary>
	/// Input's y counts up from the bottom. With Screen.height 240, input y 140 becomes GUI y 100.
	/// </summary>
	public static Vector2 MousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }

	public static void Setup()
	{
		GUI.color = Color.white;
	}

	public static Rect CenterRect(float width, float height)
	{
		return new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
	}

	public static void Label(Rect rect, string text)
	{
		GUI.Label(rect, text);
	}

	public static void CenteredLabel(float x, float y, string text)
	{
		// Builds a screen-wide rect centred on x: on a 320-wide screen, x 160 spans 0 to 320.
		GUI.Label(new Rect(x - Screen.width / 2, y, Screen.width, ButtonHeight), text);
	}

	public static ButtonInfo CreateButtonInfo(string text, IconTypes icon)
	{
		return new ButtonInfo { Text = text, Icon = icon };
	}

	public static bool Button(float x, float y, ButtonInfo info, ButtonOptions options = ButtonOptions.None)
	{
		if (options == ButtonOptions.Pulse)
			GUI.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(Time.time * 4)));

		return Button(x, y, info, true);
	}

	public static bool Button(float x, float y, ButtonInfo info, bool enabled)
	{
		Rect rect = new Rect(x, y, ButtonWidth, ButtonHeight);

		if (!enabled)
			GUI.color = new Color(0.5f, 0.5f, 0.5f, 1);

		GUI.Box(rect, info.Text);
		GUI.color = Color.white;

		// A disabled button never reports a click.
		return enabled && rect.Contains(MousePosition) && GetMouseButtonUp(0);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return Input.GetMouseButtonUp(button);
	}

	public static bool KeyPressed(KeyCommand command)
	{
		return command == KeyCommand.Cancel && Input.GetKeyDown(KeyCode.Escape);
	}

	public static string FormatColor(string text, Color color)
	{
		// Each channel is scaled to 0–255 and written in hex, so red becomes #FF0000. Alpha is not
		// written.
		return string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), text);
	}
}
