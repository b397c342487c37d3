/*
 * Draws a map of one floor of one tower and lets the player auto-walk to a visited cell on it.
 * Start resolves the dungeon, grid and mission objects and looks up atlas icons, so it must run
 * before the first OnGUI. SetMap keeps the viewed tower, floor and map together. Each OnGUI frame
 * draws the cells, special cells, switches, party markers and monsters in floor-local coordinates,
 * then handles the tower, floor, exit and move buttons. In MoveTo mode the hovered cell is pathed
 * through an ExploredMap of discovered cells, and a click turns the path into UserActions for the
 * PlayerController.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MapUI : MonoBehaviour
{
	public Texture Background;
	public float BackgroundWidth;
	public float BackgroundHeight;

	public bool ShowAll;
	public bool ShowMonsters;
	/// <summary>
	/// Frequency of the sine that pulses the controlled player's alpha; the monster pulse also
	/// multiplies a cell's Y by it.
	/// </summary>
	public float FlashRate;

	public TextureAtlas MapIcons;
	public Rect MapRect;
	/// <summary>
	/// Pixel step between cell icons; DrawIcon and the MoveTo mouse mapping both centre the grid as
	/// if a floor were 16 cells wide.
	/// </summary>
	public float MapIconSpacing;

	public GridTransform PlayerTransform;

	private MissionManager		m_missions;
	private Dungeon				m_dungeon;
	private BlockGridManager	m_grid;

	int m_pointIcon;
	int[] m_iconMapping;
	/// <summary>
	/// Indexed in the order north, east, south, west; OnGUI picks the entry through a rotation
	/// table rather than straight from the direction value.
	/// </summary>
	int[] m_playerIcons;
	int m_floorDownArrow;
	int m_floorUpArrow;
	int m_teleporter;
	int m_object;
	int m_dot;
	/// <summary>
	/// m_switches is indexed by a switch's Dir; m_secretDoors is indexed by door bit j, matching
	/// the sdoor_1/2/4/8 keys for bit values 1 &lt;&lt; j.
	/// </summary>
	int[] m_switches;
	int[] m_secretDoors;

	/// <summary>
	/// Shared by every instance and built once, in the first Awake that finds it null.
	/// </summary>
	public static int[] s_iconMapping;

	public Color SwitchOn = Color.green;
	public Color SwitchOff = Color.red;

	void Awake()
	{
		if (s_iconMapping == null)
		{
			// 4096 slots cover every 12-bit mask composed in OnGUI: four wall bits, four
			// closed-door bits and four open-door bits. For example, slot 19 is looked up under
			// the key "mapicon_0019".
			s_iconMapping = new int[4096];
			for (int i = 0; i < s_iconMapping.Length; i++)
			{
				string key = string.Format("mapicon_{0:0000}", i);

				s_iconMapping[i] = MapIcons.FindIndex(key);
			}
		}
	}

	ButtonInfo m_moveButton;
	ButtonInfo m_completedButton;
	ButtonInfo m_prevFloor;
	ButtonInfo m_nextFloor;
	ButtonInfo m_prevTower;
	ButtonInfo m_nextTower;

	/// <summary>
	/// Clicks on the book within 0.25 s of this time do not close the map.
	/// </summary>
	float m_openTime;

	DungeonGenerator.Map m_currentMap;

	/// <summary>
	/// The viewed map (m_current*) can differ from the player's own (m_player*) after the tower and
	/// floor buttons are used.
	/// </summary>
	int m_currentTower;
	int m_currentFloor;
	int m_playerTower;
	int m_playerFloor;

	ExploredMap m_exploredMap;
	WorldPath m_currentPath;

	enum MapMode
	{
		Default,
		MoveTo,
	}

	MapMode m_mode = MapMode.Default;

	void OnEnable()
	{
		m_openTime = Time.time;

		// On the first enable Start has not run yet, so m_dungeon is still null and the map is set
		// in Start instead. Later enables recentre the view on the player's current tower and
		// floor.
		if (m_dungeon && PlayerTransform)
		{
			m_playerTower = m_dungeon.GetTowerIndex(PlayerTransform.Position);
			m_playerFloor = m_dungeon.GetFloorIndex(PlayerTransform.Position);

			SetMap(m_playerTower, m_playerFloor);
		}
	}

	bool IsPlayerMap
	{
		get { return m_currentFloor == m_playerFloor && m_currentTower == m_playerTower; }
	}

	void SetMap(int tower, int floor)
	{
		m_currentTower = tower;
		m_currentFloor = floor;

		// Floors is indexed by the combined tower and floor index, not by the floor number alone.
		m_currentMap = m_dungeon.Floors[m_dungeon.GetTowerFloorIndex(m_currentTower, m_currentFloor)];
	}

	void Start()
	{
		// The scene must contain objects named AdventureManager and Dungeon with these components,
		// or the lookups throw.
		m_missions = GameObject.Find("AdventureManager").GetComponent<MissionManager>();
		m_dungeon = GameObject.Find("Dungeon").GetComponent<Dungeon>();
		m_grid = GameObject.Find("Dungeon").GetComponent<BlockGridManager>();

		m_playerTower = m_dungeon.GetTowerIndex(PlayerTransform.Position);
		m_playerFloor = m_dungeon.GetFloorIndex(PlayerTransform.Position);
		SetMap(m_playerTower, m_playerFloor);

		// Uses the static table, so Awake must have filled it before Start.
		m_iconMapping = s_iconMapping;

		m_pointIcon = MapIcons.FindIndex("player");
		m_playerIcons = new int[] { MapIcons.FindIndex("player_north"), MapIcons.FindIndex("player_east"), MapIcons.FindIndex("player_south"), MapIcons.FindIndex("player_west")};
		m_floorDownArrow = MapIcons.FindIndex("exit");
		m_floorUpArrow = MapIcons.FindIndex("entrance");
		m_teleporter = MapIcons.FindIndex("teleporter");
		m_object = MapIcons.FindIndex("object");
		m_dot = MapIcons.FindIndex("dot");
		m_switches = new int[] { MapIcons.FindIndex("switch_n"), MapIcons.FindIndex("switch_e"), MapIcons.FindIndex("switch_s"), MapIcons.FindIndex("switch_w")};
		m_secretDoors = new int[] { MapIcons.FindIndex("sdoor_1"), MapIcons.FindIndex("sdoor_2"), MapIcons.FindIndex("sdoor_4"), MapIcons.FindIndex("sdoor_8")};

		m_completedButton = GameUI.CreateButtonInfo("Exit Dungeon", IconTypes.World);
		m_moveButton = GameUI.CreateButtonInfo("Auto Move", IconTypes.Move);
		m_prevFloor = GameUI.CreateButtonInfo("Floor Down", IconTypes.ScrollDown);
		m_nextFloor = GameUI.CreateButtonInfo("Floor Up", IconTypes.ScrollUp);
		m_prevTower = GameUI.CreateButtonInfo("Previous Party", IconTypes.ScrollLeft);
		m_nextTower = GameUI.CreateButtonInfo("Next Party", IconTypes.ScrollRight);
	}

	/// <summary>
	/// Reports whether an enabled jammer on the same tower and floor covers gp. Coverage is a
	/// square: both axis distances must be strictly below Range.
	/// </summary>
	bool IsJammed(Point gp)
	{
		foreach (MapJammer j in Dungeon.Instance.Jammers)
		{
			if (!j.enabled)
				continue;

			Point p = j.GetComponent<GridTransform>().Position;

			if (Dungeon.Instance.GetTowerFloorIndex(gp) != Dungeon.Instance.GetTowerFloorIndex(p))
				continue;

			// With Range 3 and a jammer at (10,10), cells with X and Y from 8 to 12 are hidden.
			if (Mathf.Abs(p.X - gp.X) < j.Range && Mathf.Abs(p.Y - gp.Y) < j.Range)
				return true;
		}

		return false;
	}

	void DrawIcon(int index, Point p)
	{
		if (index == -1)
			return;

		// Centres a floor smaller than 16 cells. For example, a width of 12 with a spacing of 20
		// gives ox = 40.
		float oy = (16 - m_dungeon.Height) * MapIconSpacing / 2;
		float ox = (16 - m_dungeon.Width) * MapIconSpacing / 2;
		TextureAtlasEntry icon = MapIcons.Entries[index];
		// p is a floor-local point with Y already flipped, and the icon keeps its own atlas size
		// rather than the spacing.
		Rect r = new Rect(ox + MapRect.x + p.X * MapIconSpacing, oy + MapRect.y + p.Y * MapIconSpacing, icon.Rect.width, icon.Rect.height);

		GUI.DrawTextureWithTexCoords(r, MapIcons.Texture, icon.UvRect);
	}

	void OnGUI()
	{
		GameUI.Setup();

		Rect bookRect = GameUI.CenterRect(BackgroundWidth, BackgroundHeight);
		GUI.DrawTexture(bookRect, Background);

		int floorWidth = m_dungeon.Width;
		int floorHeight = m_dungeon.Height;
		int floorTower = m_dungeon.WrapTower(m_currentTower, m_currentFloor);
		int floor = m_currentFloor;

		DungeonGenerator.Map currentMap = m_currentMap;

		PartyComponent party = PlayerTransform.GetComponent<PartyComponent>();
		// Each is the first living member with a skill of that exact name, or null when nobody has
		// it.
		Creature detectMonsterCreature = party.Party.LivingMembers.FirstOrDefault(c => c.Skills.Find(s => s.Name == "Detect Monsters") != null);
		Creature secretDetectorCreature = party.Party.LivingMembers.FirstOrDefault(c => c.Skills.Find(s => s.Name == "Detect Secrets") != null);

		// Towers and floors are laid out with a one-cell gap between them. For example, 2 towers
		// of width 12 span 12*2 + 1 = 25 columns.
		int mapWidth = m_dungeon.NumTowers * floorWidth + (m_dungeon.NumTowers - 1);
		int mapHeight = m_dungeon.NumFloors * floorHeight + (m_dungeon.NumFloors - 1);

		// Draw cells
		foreach (Point mp in currentMap.CellLocations)
		{
			// Converts a floor-local cell to global grid coordinates by offsetting for the tower
			// and floor and flipping Y. For example, tower 1, width 12 and mp.X 3 give X 16; floor
			// 0, height 12 and mp.Y 2 give Y 9.
			Point gp = new Point(floorTower * (floorWidth + 1) + mp.X, floor * (floorHeight + 1) + floorHeight - mp.Y - 1);

			// Not sure why this removes an exception, but it does.
			// Occurring when generated map is the same as the resting tower
			// See MapMissions -> TeleportPlayerRestingTower
			if (gp.X < 0 || gp.Y < 0)
				continue;

			if (gp.X >= mapWidth || gp.Y >= mapHeight)
				continue;

			// ShowAll also bypasses jammers for plain cells. Special cells, switches and markers
			// keep their own checks.
			if (!ShowAll)
			{
				if (!m_grid.HasVisited(gp))
					continue;

				if (IsJammed(gp))
					continue;
			}

			//	Draw base walls

			DungeonGenerator.Cell cell = currentMap[mp];
			// Starts with all four wall bits set, so only bits present in cell.Walls survive the
			// masking below.
			int wallBitmask = 0x0f;
			int doorWallBitmask = 0;
			int secretDoorWallBitmask = 0;

			if (cell.Doors != 0)
			{
				for (int i = 0; i < m_dungeon.Doors.Count; i++)
				{
					GridTransform door = m_dungeon.Doors[i];
					MovingDoor md = door.GetComponent<MovingDoor>();

					// Closed secret doors never shape the wall icon; they appear only as the
					// overlay drawn further down.
					if (md.IsSecret && !md.IsOpen)
						continue;

					// origin and other are the two cells joined by the door. The facing is rotated
					// a quarter turn (+3 for North/South, +1 otherwise) to reach the second one.
					Point origin = door.Position;
					GridDirection reversed;
					switch (door.Direction)
					{
						case GridDirection.North:
						case GridDirection.South:
							reversed = (GridDirection)(((int)door.Direction + 3) % 4);
							break;
						default:
							reversed = (GridDirection)(((int)door.Direction + 1) % 4);
							break;
					}
					Point other = GridTransform.DirectionToPoint(reversed) + origin;

					for (int j = 0; j < 4; j++)
					{
						if ((cell.Doors & (1 << j)) != 0)
						{
							DungeonGenerator.Direction dir = (DungeonGenerator.Direction)j;
							// East and West are swapped before stepping opposite to the bit's
							// direction from gp, to find the neighbour across wall j.
							if ((dir == DungeonGenerator.Direction.East) || (dir == DungeonGenerator.Direction.West))
								dir = DungeonGenerator.Map.GetOppositeDirection(dir);

							Point dest = currentMap.MoveTo(gp, DungeonGenerator.Map.GetOppositeDirection(dir));

							// The door lies on wall j when its two cells are this cell and that
							// neighbour, in either order.
							if (((origin == gp) && (other == dest)) || (other == gp && origin == dest))
							{
								// Any matching open door, ordinary or secret, sets a bit in the
								// third nibble. Only closed non-secret doors reach the second
								// nibble.
								if (md.IsOpen)
									secretDoorWallBitmask |= (1 << j);
								else
									doorWallBitmask |= (1 << j);
							}
						}
					}
				}
			}

			// Clear used walls, create a doorway wall or secret doorway wall bitmask
			wallBitmask = (cell.Walls & ~(doorWallBitmask | secretDoorWallBitmask) & 0xf) & wallBitmask;
			// For example, walls 0b1011 with a closed door on bit 1 give a wall nibble of 9 and a
			// door nibble of 2, for index 9 + 32 = 41.
			wallBitmask = wallBitmask + ((doorWallBitmask & 0x0f) << 4);
			wallBitmask = wallBitmask + ((secretDoorWallBitmask & 0x0f) << 8);

			// Icons are placed at the floor-local mp, not at the global gp.
			DrawIcon(m_iconMapping[wallBitmask], mp);

			// Draw closed secret doors when someone can detect them
			if (secretDetectorCreature != null && cell.Doors != 0)
			{
				for (int i = 0; i < m_dungeon.Doors.Count; i++)
				{
					GridTransform door = m_dungeon.Doors[i];
					MovingDoor md = door.GetComponent<MovingDoor>();

					if (!md.IsSecret || md.IsOpen)
						continue;

					Point origin = door.Position;
					GridDirection reversed;
					switch (door.Direction)
					{
						case GridDirection.North:
						case GridDirection.South:
							reversed = (GridDirection)(((int)door.Direction + 3) % 4);
							break;
						default:
							reversed = (GridDirection)(((int)door.Direction + 1) % 4);
							break;
					}
					Point other = GridTransform.DirectionToPoint(reversed) + origin;

					for (int j = 0; j < 4; j++)
					{
						if ((cell.Doors & (1 << j)) == 0)
							continue;

						DungeonGenerator.Direction dir = (DungeonGenerator.Direction)j;
						if ((dir == DungeonGenerator.Direction.East) || (dir == DungeonGenerator.Direction.West))
							dir = DungeonGenerator.Map.GetOppositeDirection(dir);

						Point dest = currentMap.MoveTo(gp, DungeonGenerator.Map.GetOppositeDirection(dir));

						if ((origin == gp && other == dest) || (other == gp && origin == dest))
							DrawIcon(m_secretDoors[j], mp);
					}
				}
			}
		}

		// Draw special cells
		foreach (var sc in currentMap.SpecialCells)
		{
			Point mp = sc.Location;
			Point gp = new Point(floorTower * (floorWidth + 1) + mp.X, floor * (floorHeight + 1) + floorHeight - mp.Y - 1);

			// Unlike plain cells, special cells get no map-bounds test, and ShowAll does not
			// bypass the jammer or visited checks here.
			if (IsJammed(gp))
				continue;
			
			int index = -1;

			if (sc.Type == DungeonGenerator.SpecialCellType.Entrance)
			{
				// The entrance and exit arrows swap when the dungeon style says floors go down.
				index = Dungeon.Instance.Style.Settings.floorsGoDown ? m_floorUpArrow : m_floorDownArrow;
			}
			else if (sc.Type == DungeonGenerator.SpecialCellType.Exit)
			{
				index = Dungeon.Instance.Style.Settings.floorsGoDown ? m_floorDownArrow : m_floorUpArrow;
			}
			else if (sc.Type == DungeonGenerator.SpecialCellType.Teleporter)
			{
				index = m_teleporter;
			}
			else if (sc.Type == DungeonGenerator.SpecialCellType.Misc)
			{
				// Misc cells show the object icon only while at least one item-layer object is on
				// that grid point.
				if (m_grid.FindObjects(gp, GameManager.Layers.AnyItemMask).Count > 0)
					index = m_object;
			}

			if (index != -1)
			{
				if (m_grid.HasVisited(gp))
					DrawIcon(index, mp);
			}
		}

		// Draw dynamic objects, but just switches
		{
			Transform dynObj = m_dungeon.GetDynamicObjects(m_dungeon.GetTowerFloorIndex(m_currentTower, m_currentFloor));
			Switch[] switches = dynObj.GetComponentsInChildren<Switch>();
			// Indexed by switch Dir. Two directions push the world position 0.6 along x or z
			// before truncation, moving those switches into the next cell.
			Vector2[] offsets = new Vector2[] { new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, .6f), new Vector2(.6f, 0) };

			foreach (Switch s in switches)
			{
				Vector3 sp = s.transform.position;
				Vector2 offset = offsets[(int)(s.Dir)];
				Point wp = new Point((int)(sp.x + offset.x), (int)(sp.z + offset.y));

				if (!m_grid.HasVisited(wp))
					continue;

				if (IsJammed(wp))
					continue;

				Point mp = m_dungeon.WorldToFloor(wp);
				// WorldToFloor gives a floor-local point, and Y is flipped here to match the other
				// icons.
				Point scp = new Point(mp.X, floorHeight - mp.Y - 1);

				GUI.color = (s.State ? SwitchOn : SwitchOff);
				DrawIcon(m_switches[(int)(s.Dir)], scp);
			}

			GUI.color = Color.white;
		}

		int towerFloor = m_dungeon.GetTowerFloorIndex(m_currentTower, m_currentFloor);

		// Draw players
		foreach (Transform pla in m_dungeon.Players)
		{
			if (towerFloor != m_dungeon.GetTowerFloorIndex(pla.position))
				continue;

			GridTransform gt = pla.GetComponent<GridTransform>();
			Point gp = gt.Position;
			GridDirection dir = gt.Direction;

			// Adjust to portait layout
			int[] rotations = new int[] { 0, 3, 2, 1 };
			// Swaps the east and west icons; a direction of value 1 uses m_playerIcons[3], the
			// player_west entry.
			int rot = rotations[(int)(dir)];

			int pi = m_playerIcons[rot];

			// The controlled party pulses in full green. Any other party marker is overridden
			// below with a steady dimmer green.
			GUI.color = new Color(0, 1, 0, Mathf.Abs(Mathf.Sin(Time.time * FlashRate)));

			if (gt != PlayerTransform)
			{
				GUI.color = new Color(0.25f, 0.75f, 0.25f, 0.75f);
			}

			// Inverts the global-to-local mapping: the modulo removes the tower offset, and the Y
			// expression undoes the floor offset and flip.
			DrawIcon(pi, new Point(gp.X % (floorWidth + 1), floor * (floorHeight + 1) + floorHeight - gp.Y - 1));

			GUI.color = Color.white;
		}

		// Draw monsters
		if (ShowMonsters || detectMonsterCreature != null)
		{
			// Monsters are drawn without any visited or jammer test once the flag or the skill
			// allows it.
			Transform mons = m_dungeon.GetMonsters(m_dungeon.GetTowerFloorIndex(m_currentTower, m_currentFloor));
			foreach (Transform m in mons)
			{
				Point gp = m.GetComponent<GridTransform>().Position;

				// draw red dot icon on map...
				GUI.color = new Color(1, 0, 0, Mathf.Abs(Mathf.Sin(Time.time + gp.X + gp.Y * FlashRate)));
				DrawIcon(m_pointIcon, new Point(gp.X % (floorWidth + 1), floor * (floorHeight + 1) + floorHeight - gp.Y - 1));
			}

			GUI.color = Color.white;
		}

		Rect missionRect = new Rect(MapRect.x - 20, MapRect.y - 20, bookRect.width, 60);
		GameUI.Label(missionRect, m_missions.GetMissionText());

		if (m_missions.m_missionComplete)
		{
			if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, m_completedButton, GameUI.ButtonOptions.Pulse))
			{
				m_missions.ExitDungeon();
				// Returning skips the rest of the frame after an action that changes the map or
				// the session; the next frame redraws.
				return;
			}
		}

		if (m_dungeon.NumTowers > 1)
		{
			if (GameUI.Button(MapRect.xMin - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight, m_prevTower, m_dungeon.NumTowers > 1))
			{
				// Wraps around, so from tower 0 the view goes to the last tower.
				int tower = (m_currentTower - 1 + m_dungeon.NumTowers) % m_dungeon.NumTowers;
				SetMap(tower, m_currentFloor);
				return;
			}

			if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight, m_nextTower, m_dungeon.NumTowers > 1))
			{
				int tower = (m_currentTower + 1) % m_dungeon.NumTowers;
				SetMap(tower, m_currentFloor);
				return;
			}
		}

		if (m_dungeon.NumFloors > 1)
		{
			// The final argument is false on the top floor; the "Floor Down" button below passes
			// false on floor 0.
			if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y - GameUI.ButtonHeight * 2 - GameUI.ButtonSpacing, m_nextFloor, m_dungeon.NumFloors > 1 && m_currentFloor < m_dungeon.NumFloors - 1))
			{
				int floorIndex = (m_currentFloor + 1) % m_dungeon.NumFloors;
				SetMap(m_currentTower, floorIndex);
				return;
			}

			if (GameUI.Button(MapRect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.center.y + GameUI.ButtonSpacing, m_prevFloor, m_dungeon.NumFloors > 1 && m_currentFloor > 0))
			{
				int floorIndex = (m_currentFloor - 1 + m_dungeon.NumFloors) % m_dungeon.NumFloors;
				SetMap(m_currentTower, floorIndex);
				return;
			}
		}

		if (m_mode == MapMode.MoveTo)
		{
			if (GameUI.Button(MapRect.x - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.CancelButton))
			{
				m_mode = MapMode.Default;
				m_currentPath = null;
			}
		}
		else
		{
			if (GameUI.Button(MapRect.x - GameUI.ButtonWidth - GameUI.ButtonSpacing, MapRect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, m_moveButton, IsPlayerMap))
			{
				m_mode = MapMode.MoveTo;

				// Collects visited, unjammed cells of the viewed floor in floor-local coordinates
				// to build the pathfinding graph.
				List<Point> discovered = new List<Point>();

				foreach (Point mp in currentMap.CellLocations)
				{
					Point gp = new Point(floorTower * (floorWidth + 1) + mp.X, floor * (floorHeight + 1) + floorHeight - mp.Y - 1);

					if (!m_grid.HasVisited(gp))
						continue;

					if (IsJammed(gp))
						continue;

					discovered.Add(mp);
				}

				m_exploredMap = new ExploredMap(floor, floorTower, discovered);
			}
		}

		if (m_mode == MapMode.MoveTo)
		{
			Vector2 mpos = GameUI.MousePosition;
			// Inverts DrawIcon's placement to find the hovered cell. Small negative offsets
			// truncate to 0 rather than becoming -1.
			float ox = mpos.x - MapRect.x - (16 - m_dungeon.Width) * MapIconSpacing / 2;
			float oy = mpos.y - (16 - m_dungeon.Height) * MapIconSpacing / 2 - MapRect.y;

			int x = (int)(ox / MapIconSpacing);
			int y = (int)(oy / MapIconSpacing);

			// Where we are
			Point cp = new Point(PlayerTransform.Position.X % (floorWidth + 1), floor * (floorHeight + 1) + floorHeight - PlayerTransform.Position.Y - 1);
			// Where we want to go
			Point tp = new Point(x, y);

			// The path is recomputed each frame from the player's cell to the hovered cell, and is
			// null when FindPath returns none.
			m_currentPath = m_exploredMap.FindPath(cp, tp);

			if (m_currentPath != null)
			{
				GUI.color = new Color(1, 1, 0, 0.5f);

				foreach (Point p in m_currentPath.Path)
				{
					DrawIcon(m_dot, p);
				}

				GUI.color = Color.white;
			}

			// Convert for action building
			if (m_currentPath != null)
			{
				// Rewrites the start and every path point in place to floorHeight - Y, which
				// CreateActionsFromPath converts back when it looks up teleporters.
				cp = new Point(cp.X, floorHeight - cp.Y);
				for (int i = 0; i < m_currentPath.Path.Count; i++)
				{
					m_currentPath.Path[i] = new Point(m_currentPath.Path[i].X, floorHeight - m_currentPath.Path[i].Y);
				}
			}

			// Execute
			if (GameUI.GetMouseButtonUp(0) && m_currentPath != null)
			{
				// The first path point is the start cell, so a single-point path closes the map
				// without acting.
				if (m_currentPath.Path.Count > 1)
				{
					List<UserAction> actions = CreateActionsFromPath(cp, PlayerTransform.Direction, m_currentPath, m_exploredMap);

					GetComponent<PlayerController>().SetActions(actions);
					TurnManager.Instance.UserActed();
				}

				m_mode = MapMode.Default;
				enabled = false;
				m_currentPath = null;
			}
		}
		else
		{
			// Clicking on the book closes the map only after the 0.25 s grace period from OnEnable
			// has passed.
			if (Time.time - m_openTime > 0.25f && bookRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
				enabled = false;
		}

		if (GameUI.KeyPressed(KeyCommand.Cancel))
		{
			m_mode = MapMode.Default;
			enabled = false;
			m_currentPath = null;
		}
	}

	/// <summary>
	/// Walks the path from index 1, emitting turns and then one default (move) action per step. It
	/// tracks facing as it goes, so each turn is computed relative to the previous step.
	/// </summary>
	List<UserAction> CreateActionsFromPath(Point curPos, GridDirection curDir, WorldPath path, ExploredMap exploredMap)
	{
		List<UserAction> actions = new List<UserAction>();

		int h = m_dungeon.Height;

		for (int i = 1; i < path.Path.Count; i++)
		{
			Point next = path.Path[i];

			// Undoes the Y rewrite applied in OnGUI to get the floor-local key used by
			// TeleporterPoints.
			Point g = new Point(curPos.X, h - curPos.Y);
			Point teleDest;

			// Add wait behind
			if (exploredMap.TeleporterPoints.TryGetValue(g, out teleDest))
			{
				// At i == 1 there is no earlier point, so a teleporter at the start adds no Idle.
				if (i > 1)
				{
					Debug.LogWarning("Moving from teleporter " + curPos + " - " + g);

					List<Point> exits = exploredMap.DirectNeighbours(g);
					Point a = path.Path[i - 2];
					Point prev = new Point(a.X, h - a.Y);
					Point ng = new Point(next.X, h - next.Y);

					// An Idle is inserted only when the cell before and the cell after are both
					// direct neighbours of the teleporter cell.
					if (exits.Contains(prev) && exits.Contains(ng))
					{
						Debug.LogWarning("Moving from teleporter   " + curPos + " to " + next + " : Pass");
						Debug.LogWarning("Moving from teleporter G " + g + " to " + ng + " : Pass");

						actions.Add(new UserAction() { action = UserActions.Idle });
					}
				}
			}

			// A direction of curDir + 1 takes one +1 turn and curDir + 3 takes one -1 turn. For
			// example, facing 0 and moving toward 3 gives a single -1 turn.
			GridDirection dir = GridTransform.PointToDirection(next - curPos);
			if ((int)dir == ((int)curDir + 1) % 4)
			{
				actions.Add(new UserAction() { action = UserActions.Turn, rotation = +1 });
			}
			else if ((int)dir == ((int)curDir + 3) % 4)
			{
				actions.Add(new UserAction() { action = UserActions.Turn, rotation = -1 });

				curDir = (GridDirection)(((int)curDir - 1 + 4) % 4);
				if (curDir != dir)
				{
					Debug.LogWarning(string.Format("{0} != {1}", curDir, dir));
				}
			}
			else if (dir != curDir)
			{
				// Any other change of direction is a reversal, made with two +1 turns.
				actions.Add(new UserAction() { action = UserActions.Turn, rotation = +1 });
				actions.Add(new UserAction() { action = UserActions.Turn, rotation = +1 });
			}

			// The default UserAction carries the step forward after any turns.
			actions.Add(new UserAction());

			curDir = dir;
			curPos = next;
		}

		return actions;
	}
}
