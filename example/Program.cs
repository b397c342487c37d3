/*
 * Drives the level that Level builds through a scripted run and prints the GUI calls that chosen
 * frames drew. Each Frame call sets the time, mouse position, released button or key for one
 * frame. A click is made in its own frame, and a later frame is printed to show its effect. State
 * that a step changes, such as the map's enabled flag or Game.CurrentMode, is set back by hand
 * before the next step relies on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The rest of the game's part: opens the map and uses it, logs messages, opens the message log, shows a player's
// info list and flashes a creature, printing what each frame drew.
static void Show(string title, List<string> drawn)
{
	Console.WriteLine("== " + title);
	drawn.ForEach(line => Console.WriteLine("   " + line));
}

Level.Load();
Level.Map.enabled = true;
Show("The map opens on the party's floor", Level.Frame(1));
// The click at (210, 100) happens in frame 2, and frame 2.1 is printed to show what it changed.
Level.Frame(2, 210, 100, 0);
Show("Next Party", Level.Frame(2.1f));
Level.Frame(3, 210, 85, 0);
Show("Floor Up", Level.Frame(3.1f));
Level.Frame(4, key: KeyCode.Escape);
Console.WriteLine("== Escape closed the map: " + !Level.Map.enabled);

Level.Map.enabled = true;
Level.Missions.m_missionComplete = true;
Level.Frame(5, 50, 175, 0);
// AtCell puts the mouse one pixel inside cell (2, 2): x = 128 + 2 × 8 + 1 = 145, y = 92 + 2 × 8 +
// 1 = 109.
Show("Auto Move, pointing at the item's cell", Level.AtCell(6, 2, 2));
Level.AtCell(7, 2, 2, 0);
Console.WriteLine("== The party walked to {0} facing {1}; the map is {2}", Level.Party.Position, Level.Party.Direction, Level.Map.enabled ? "open" : "closed");
Level.Map.enabled = true;
Level.Frame(8, 210, 175, 0);
Console.WriteLine("== Exit Dungeon: the game is in " + Game.CurrentMode);
// Closes the map and restores adventure mode so that the message steps start from that state,
// whatever the exit click did.
Level.Map.enabled = false;
Game.CurrentMode = GameMode.Adventure;

MessageLog.AddMessage("You found a chest.");
MessageLog.AddMessage("A trap!", Color.red);
MessageLog.SetStatus("Searching...");
Show("Messages and a status", Level.Frame(8));
MessageLog.ClearStatus();

MessageLogUI log = Level.OpenLog();
log.OnDone = () => Console.WriteLine("== The message log closed");
MessageLog.AddMessage("The door creaks.");
Show("The message log dialog", Level.Frame(9));
// (300, 200) lies outside the log's MouseRect, which spans x 10 to 260 and y 10 to 130.
Level.Frame(10, 300, 200, 0);

PlayerInfoList info = new PlayerInfoList(Level.Hero, new[] { new HeaderColumn { Name = "Name", Width = 100 }, new HeaderColumn { Name = "Value", Width = 40 } });
info.OnSelected = i => Console.WriteLine("== Selected row " + i);
Show("A player's info list", Level.Frame(11, 30, 45, 0, onGUI: () => info.Show(new Rect(20, 20, 140, 80))));

VisualModifierFlash flash = new VisualModifierFlash { Target = Level.MonsterDetector, FlashRate = 0.5f, NextFlash = 12, Color = Color.red };
// Runs three frames, at 12, 12.5 and 13. Each one applies the flash and then draws one texture, so
// the current GUI.color shows in that line.
for (float t = 12; t < 13.5f; t += 0.5f)
	Show("Flash at " + t, Level.Frame(t, onGUI: () => { flash.Apply(); GUI.DrawTexture(new Rect(0, 0, 32, 32), Level.Map.Background); }));
