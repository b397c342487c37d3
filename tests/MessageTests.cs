/*
 * These tests drive the message log, the status lines, the log dialog, the info list and the flash
 * on a freshly loaded level, checking what the GUI drew or which callbacks ran. Messages are added
 * through MessageLog's static calls, and time moves only through Level.Frame, so fading and
 * flashing are checked at exact times.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

// The message log, its status lines and history dialog, the info list and the flash, on the example's level
public class MessageTests
{
	[Fact]
	public void MessagesShowInTheirColourAndAreAnnouncedToTheHistory()
	{
		Level.Load();
		MessageLog.AddMessage("Hello");
		MessageLog.AddMessage("A trap!", Color.red);
		List<string> drawn = Level.Frame(0);
		// The colour becomes a rich-text hex tag, and lines fall 12 pixels apart, the LineSpacing
		// set in Level.
		Assert.Contains("label \"<color=#FFFFFF>Hello</color>\" at (8, 12)", drawn);
		Assert.Contains("label \"<color=#FF0000>A trap!</color>\" at (8, 24)", drawn);
		// The history keeps messages in the order they were added.
		Assert.Equal("<color=#FF0000>A trap!</color>", Level.Dungeon.History.Messages[1].Text);

		MessageLog.ClearMessages();
		Assert.Empty(Level.Frame(1));
	}

	[Fact]
	public void TheTopLineFadesThenGoesSoonerWhenManyWait()
	{
		Level.Load();
		MessageLog.AddMessage("One");
		// With Level's Lifetime of 4, at 3 seconds the line is at half alpha and 6 pixels higher
		// than a fresh one; at 4 it is gone.
		Assert.Equal("label \"<color=#FFFFFF>One</color>\" at (8, 6) [1 1 1 0.5]", Level.Frame(3)[0]);
		Assert.Empty(Level.Frame(4));

		for (int i = 0; i < 4; i++)
			MessageLog.AddMessage("Many");
		Assert.Equal(4, Level.Frame(6).Count);
		// With four lines waiting, one is already gone at 6.5 seconds, sooner than the four-second
		// Lifetime.
		Assert.Equal(3, Level.Frame(6.5f).Count);
	}

	[Fact]
	public void StatusLinesStartAtY120OrEndAboveY184InABattle()
	{
		Level.Load();
		MessageLog.SetStatus(new List<string> { "One", "Two" });
		Assert.Equal(new[] { "label \"One\" at (0, 120)", "label \"Two\" at (0, 132)" }, Level.Frame(1));

		// In battle the first line moves to 160, so two lines fill 160 and 172 and end at 184;
		// World mode brings them back to 120 even while the battle turn mode stays set.
		TurnManager.Instance.Mode = TurnManager.TurnModes.Battle;
		Assert.Contains("label \"One\" at (0, 160)", Level.Frame(2));
		Game.CurrentMode = GameMode.World;
		Assert.Contains("label \"One\" at (0, 120)", Level.Frame(3));

		MessageLog.ClearStatus();
		Assert.Empty(Level.Frame(4));
	}

	[Fact]
	public void TheLogDialogListsNewestFirstScrollsSelectsAndClosesOnAClickOutside()
	{
		Level.Load();
		for (int i = 1; i <= 5; i++)
			MessageLog.AddMessage("M" + i);
		// Counted before the dialog opens, so the check at the end shows that closing removed the
		// dialog's own listener.
		int listeners = Listeners();
		MessageLogUI log = Level.OpenLog();
		bool done = false;
		log.OnDone = () => done = true;
		Assert.DoesNotContain(Level.Frame(0), l => l.StartsWith("button \"Scroll"));

		MessageLog.AddMessage("M6");
		List<string> drawn = Level.Frame(0.1f);
		// Newest first, rows 16 apart: 36, 52, 68, 84, 100 hold M6 down to M2, so M1 is below the
		// view.
		Assert.Contains("label \"<color=#FFFFFF>M6</color>\" at (20, 36)", drawn);
		Assert.Contains("label \"<color=#FFFFFF>M2</color>\" at (20, 100)", drawn);

		// The first click scrolls one line (M5 is now on top) and the second selects the top row,
		// drawn as an empty box.
		Level.Frame(0.2f, 225, 105, 0);
		Level.Frame(0.3f, 30, 40, 0);
		drawn = Level.Frame(0.4f);
		Assert.Contains("label \"<color=#FFFFFF>M5</color>\" at (20, 36)", drawn);
		Assert.Contains("button \"\" at (20, 36)", drawn);
		Assert.Contains(drawn, l => l.StartsWith("button \"Scroll Up\""));

		// (300, 200) lies outside MouseRect, which ends at x 260 and y 130.
		Level.Frame(0.5f, 300, 200, 0);
		Assert.True(done);
		Assert.Null(GameObject.Find("MessageLogUI"));
		Assert.Equal(listeners, Listeners());
	}

	static int Listeners()
	{
		// Reads the log's private OnNewMessage event through reflection.
		return ((System.Delegate)typeof(MessageLog).GetField("OnNewMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MessageLog.Instance)).GetInvocationList().Length;
	}

	[Fact]
	public void TheInfoListShowsSpacedKeysAndValuesSelectsThenUses()
	{
		Level.Load();
		PlayerInfoList info = new PlayerInfoList(Level.Hero, new[] { new HeaderColumn { Name = "Name", Width = 100 }, new HeaderColumn { Name = "Value", Width = 40 } });
		int selected = -1;
		string used = null;
		info.OnSelected = i => selected = i;
		info.OnUsed = key => used = key;

		// The key StepsTaken is shown as Steps Taken in the first column, and its value at x 120,
		// which is 20 plus the first column's width of 100.
		List<string> drawn = Level.Frame(1, 30, 45, 0, onGUI: () => info.Show(new Rect(20, 20, 140, 80)));
		Assert.Contains("label \"Steps Taken\" at (20, 36)", drawn);
		Assert.Contains("label \"12\" at (120, 36)", drawn);
		Assert.Equal(0, selected);
		Assert.Null(used);

		// A second click on the selected row uses it, passing the raw key.
		Level.Frame(2, 30, 45, 0, onGUI: () => info.Show(new Rect(20, 20, 140, 80)));
		Assert.Equal("StepsTaken", used);
	}

	[Fact]
	public void TheFlashTurnsVisibleAndHiddenEveryFlashRate()
	{
		Level.Load();
		// With FlashRate 0.5 the colour shows at 0 and 0.25 seconds and, at 0.5, keeps its RGB but
		// drops to alpha 0.
		VisualModifierFlash flash = new VisualModifierFlash { Target = Level.MonsterDetector, FlashRate = 0.5f, Color = Color.red };
		Level.Frame(0, onGUI: flash.Apply);
		Assert.True(flash.Visible);
		Assert.Equal(Color.red, GUI.color);

		Level.Frame(0.25f, onGUI: flash.Apply);
		Assert.True(flash.Visible);
		Level.Frame(0.5f, onGUI: flash.Apply);
		Assert.False(flash.Visible);
		Assert.Equal(new Color(1, 0, 0, 0), GUI.color);
	}
}
