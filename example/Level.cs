using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// The host's part: builds one small level as a scene would, calls the scripts as Unity would, and tells in words
// what GUI drew. Two towers of two floors, each floor 4 x 3 cells; the party stands on tower 0, floor 0.
public static class Level
{
	public static Dungeon Dungeon;
	public static BlockGridManager Grid;
	public static MapUI Map;
	public static GridTransform Party;
	public static Creature MonsterDetector;
	public static Creature SecretDetector;
	public static MissionManager Missions;
	public static MapJammer Jammer;
	public static Switch Switch;
	public static Character Hero;

	static TextureAtlas s_icons;

	// The map's cells are drawn from (128, 92), 8 pixels apart
	public const float MapX = 128, MapY = 92, Spacing = 8;

	public static void Load()
	{
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
			UnityEngine.Object.Destroy(g);

		Game.CurrentMode = GameMode.Adventure;
		Time.time = 0;

		GameObject dungeonObject = new GameObject("Dungeon");
		Dungeon = dungeonObject.AddComponent<Dungeon>();
		Dungeon.Width = 4;
		Dungeon.Height = 3;
		Dungeon.NumTowers = 2;
		Dungeon.NumFloors = 2;
		Grid = dungeonObject.AddComponent<BlockGridManager>();

		for (int i = 0; i < 4; i++)
			Dungeon.Floors.Add(Floor());

		// Map locations of tower 0, floor 0 (row 0 is the north):
		//   (0,0) jammed   (1,0) door  (2,0) | (3,0) teleporter
		//   (1,1) misc, no item   | wall   (3,1) unexplored, secret door south
		//   (0,2) entrance (1,2) switch | (2,2) item  (3,2) exit
		DungeonGenerator.Map map = Dungeon.Floors[0];
		Wall(map, new Point(1, 0), DungeonGenerator.Direction.East, true);
		Wall(map, new Point(1, 1), DungeonGenerator.Direction.East, false);
		Wall(map, new Point(1, 2), DungeonGenerator.Direction.East, false);
		Wall(map, new Point(2, 0), DungeonGenerator.Direction.East, false);
		Wall(map, new Point(3, 1), DungeonGenerator.Direction.South, true);
		Special(map, 0, 2, DungeonGenerator.SpecialCellType.Entrance);
		Special(map, 3, 2, DungeonGenerator.SpecialCellType.Exit);
		Special(map, 3, 0, DungeonGenerator.SpecialCellType.Teleporter).Target = new Point(6, 1);
		Special(map, 2, 2, DungeonGenerator.SpecialCellType.Misc);
		Special(map, 1, 1, DungeonGenerator.SpecialCellType.Misc);

		foreach (Point p in map.CellLocations.Where(p => p != new Point(3, 1)))
			Grid.Visit(new Point(p.X, 2 - p.Y));

		// A door facing North stands between it and its east neighbour, one facing West between it and its south one
		Place<MovingDoor>("Door", null, 1, 2, GridDirection.North);
		Place<MovingDoor>("Secret Door", null, 3, 1, GridDirection.West).IsSecret = true;
		Jammer = Place<MapJammer>("Jammer", null, 0, 2, GridDirection.North);
		Jammer.Range = 1;
		Place<GridTransform>("Chest", Dungeon.GetDynamicObjects(0), 2, 0, GridDirection.North).gameObject.layer = 8;
		Switch = Place<Switch>("Switch", Dungeon.GetDynamicObjects(0), 1, -0.4f, GridDirection.North);
		Switch.Dir = DungeonGenerator.Direction.South;
		Place<GridTransform>("Monster", Dungeon.GetMonsters(0), 1, 1, GridDirection.South);

		GameObject manager = new GameObject("AdventureManager");
		Missions = manager.AddComponent<MissionManager>();
		Missions.MissionText = "Find the exit of the tower.";
		manager.AddComponent<TurnManager>();

		MessageLog log = new GameObject("MessageLog").AddComponent<MessageLog>();
		log.Lifetime = 4;
		log.Position = new Vector2(8, 0);
		log.LineHeight = 12;
		log.LineSpacing = 12;

		MonsterDetector = Member("Detect Monsters");
		SecretDetector = Member("Detect Secrets");
		Party = PlaceParty("Party", 0, 0, MonsterDetector, SecretDetector);
		PlaceParty("Other Party", 6, 1);
		Map = Party.gameObject.AddComponent<MapUI>();
		Map.Background = new Texture { name = "book (blank)" };
		Map.BackgroundWidth = 300;
		Map.BackgroundHeight = 220;
		Map.FlashRate = 4;
		Map.MapIcons = s_icons = s_icons ?? Icons();
		Map.MapRect = new Rect(80, 40, 160, 150);
		Map.MapIconSpacing = Spacing;
		Map.PlayerTransform = Party;

		Hero = new Character();
		Hero.Info.State["StepsTaken"] = 12;
		Hero.Info.State["Value"] = 40;

		Send("Awake", "Start");

		// The map stays closed until the game opens it
		Map.enabled = false;
	}

	static DungeonGenerator.Map Floor()
	{
		DungeonGenerator.Map map = new DungeonGenerator.Map();

		for (int row = 0; row < 3; row++)
		{
			for (int x = 0; x < 4; x++)
				map[new Point(x, row)] = new DungeonGenerator.Cell { Walls = (row == 0 ? 1 : 0) | (x == 3 ? 2 : 0) | (row == 2 ? 4 : 0) | (x == 0 ? 8 : 0) };
		}

		return map;
	}

	static void Wall(DungeonGenerator.Map map, Point p, DungeonGenerator.Direction dir, bool door)
	{
		int[] sides = { (int)dir, (int)DungeonGenerator.Map.GetOppositeDirection(dir) };
		Point[] cells = { p, map.MoveTo(p, dir) };

		for (int i = 0; i < 2; i++)
			map[cells[i]] = new DungeonGenerator.Cell { Walls = map[cells[i]].Walls | 1 << sides[i], Doors = map[cells[i]].Doors | (door ? 1 << sides[i] : 0) };
	}

	static DungeonGenerator.SpecialCell Special(DungeonGenerator.Map map, int x, int row, DungeonGenerator.SpecialCellType type)
	{
		DungeonGenerator.SpecialCell cell = new DungeonGenerator.SpecialCell { Location = new Point(x, row), Type = type };
		map.SpecialCells.Add(cell);
		return cell;
	}

	static T Place<T>(string name, Transform parent, float x, float z, GridDirection dir) where T : Component, new()
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, 0, z);
		g.transform.parent = parent;
		g.AddComponent<GridTransform>().Direction = dir;
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	static Creature Member(string skill)
	{
		return new Creature { Health = 10, Skills = { new Skill { Name = skill } } };
	}

	static GridTransform PlaceParty(string name, int x, int z, params Creature[] members)
	{
		GridTransform party = Place<GridTransform>(name, null, x, z, GridDirection.North);
		party.gameObject.AddComponent<PartyComponent>().Party = new Party { Members = members.ToList() };
		party.gameObject.AddComponent<PlayerController>();
		return party;
	}

	// A blank placeholder for the missing icon art: every name MapUI asks for, each with its own UvRect
	static TextureAtlas Icons()
	{
		TextureAtlas atlas = new TextureAtlas { Texture = new Texture { name = "map icons (blank)" } };
		IEnumerable<string> names = Enumerable.Range(0, 4096).Select(i => string.Format("mapicon_{0:0000}", i))
			.Concat("player player_north player_east player_south player_west exit entrance teleporter object dot switch_n switch_e switch_s switch_w sdoor_1 sdoor_2 sdoor_4 sdoor_8".Split(' '));

		foreach (string name in names)
			atlas.Entries.Add(new TextureAtlasEntry { Name = name, Rect = new Rect(0, 0, Spacing, Spacing), UvRect = new Rect(atlas.Entries.Count, 0, 1, 1) });

		return atlas;
	}

	public static MessageLogUI OpenLog()
	{
		MessageLogUI log = new GameObject("MessageLogUI").AddComponent<MessageLogUI>();
		log.LogRect = new Rect(20, 20, 200, 96);
		log.MouseRect = new Rect(10, 10, 250, 120);
		log.Columns = new[] { new HeaderColumn { Name = "Message", Width = 200 } };
		log.gameObject.SendMessage("Start");
		return log;
	}

	// One frame at that time, the mouse at (x, y) in GUI coordinates, with what the user did in it; then what GUI drew
	public static List<string> Frame(float time, float x = -1, float y = -1, int button = -1, KeyCode? key = null, Action onGUI = null)
	{
		Time.time = time;
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		Input.mouseButtonUp = button;
		Input.keyDown = key;
		GUI.Calls.Clear();

		Send("Update", "OnGUI");

		if (onGUI != null)
			onGUI();

		return GUI.Calls.Select(Describe).ToList();
	}

	// Calls each method in turn on every object, as the engine does
	static void Send(params string[] methods)
	{
		foreach (string method in methods)
		{
			foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
				g.SendMessage(method);
		}
	}

	// A frame with the mouse over map cell (x, row) of the map's screen
	public static List<string> AtCell(float time, int x, int row, int button = -1)
	{
		return Frame(time, MapX + x * Spacing + 1, MapY + row * Spacing + 1, button);
	}

	static string Describe(GUICall c)
	{
		string color = c.Color == Color.white ? "" : string.Format(" [{0:0.##} {1:0.##} {2:0.##} {3:0.##}]", c.Color.r, c.Color.g, c.Color.b, c.Color.a);

		if (c.Method == "DrawTextureWithTexCoords")
			return string.Format("{0} ({1}, {2}){3}", s_icons.Entries[(int)c.TexCoords.x].Name, (c.Rect.x - MapX) / Spacing, (c.Rect.y - MapY) / Spacing, color);

		if (c.Method == "DrawTexture")
			return c.Texture.name + color;

		return string.Format("{0} \"{1}\" at ({2}, {3}){4}", c.Method == "Box" ? "button" : "label", c.Text, c.Rect.x, c.Rect.y, color);
	}
}
