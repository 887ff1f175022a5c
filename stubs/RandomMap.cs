// Stand-in for the game's random-map engine, the host program that loads a map script and calls its Main().
// It records what the script asks for and prints a line for each area built, unit or grouping placed,
// resource set, trigger effect, status and Info; it draws no terrain and checks no constraint.
// Only the members that the script calls, plus the host side: the lobby given before Main and the records.
using System;
using System.Collections.Generic;
using System.Linq;

public enum ElevationType { ELEVATION_NONE, ELEVATION_HILL }
public enum GroupingRotationType { ROTATION_RANDOM_CARDINAL_DIRECTIONS }
public enum ModifyProtoUnitFields { LOS, PopCapAddition, PopulationCount }

public class Vector<T> { public T X { get; set; } public T Y { get; set; } public T Z { get; set; } }
public record InfluencePoint(float xFraction, float zFraction);
public record Class(string Name);

public abstract record Constraint(string Name);
public record TerrainDistanceConstraint(string Name, string Terrain, bool ByType, float Distance) : Constraint(Name);
public record TerrainMaxDistanceConstraint(string Name, string Terrain, bool ByType, float Distance) : Constraint(Name);
public record TypeDistanceConstraint(string Name, string Protounit, float Distance) : Constraint(Name);
public record ClassDistanceConstraint(string Name, Class AvoidClass, float Distance) : Constraint(Name) {
	public float BufferDistance { get; private set; }
	public void SetBufferDistance(float distance) { BufferDistance = distance; }
}

public record PlacedUnit(int Id, int Owner, string Protounit, string Def, float X, float Z);
public record PlacedGrouping(string Name, string Path, int Owner, float X, float Z);
public record TriggerEffect(string Kind, int Player, string Target, string Value);
public record Trigger(int Id, string Name) {
	public bool RunImmediately { get; set; }
	public List<TriggerEffect> Effects { get; } = new List<TriggerEffect>();
}

public abstract class RandomMap {
	class Player { public int Team; public bool Human; public string Civ; public float X, Z; }

	// The map being generated, which areas, object defs and groupings work on.
	internal static RandomMap current;
	Random random = new Random(0);
	readonly Dictionary<int, Player> players = new Dictionary<int, Player>() { [0] = new Player() };
	readonly Dictionary<string, Area> areasByName = new Dictionary<string, Area>();
	Trigger currentTrigger;

	protected string waterType, forestType, baseMix;

	// Host side: the lobby, given before Main, and what the script asked for, read after it.
	public Dictionary<string, int> Variables { get; } = new Dictionary<string, int>();
	public int MapSizeX { get; private set; }
	public int MapSizeZ { get; private set; }
	public string Water { get; private set; }
	public List<string> MapTypes { get; } = new List<string>();
	public List<Area> Areas { get; } = new List<Area>();
	public List<PlacedUnit> Units { get; } = new List<PlacedUnit>();
	public List<PlacedGrouping> Groupings { get; } = new List<PlacedGrouping>();
	public Dictionary<(int, string), float> Resources { get; } = new Dictionary<(int, string), float>();
	public List<Trigger> Triggers { get; } = new List<Trigger>();
	// Names of the areas that the engine cannot fit, whose Build fails; none by default.
	public Predicate<string> CannotFit { get; set; }

	protected RandomMap() { current = this; }
	public void SetSeed(int seed) { random = new Random(seed); }
	public void AddPlayer(int playerID, int team, bool human, string civ) {
		players[playerID] = new Player() { Team = team, Human = human, Civ = civ };
	}

	public abstract void Main();

	public int cNumberPlayers => players.Keys.Max() + 1;
	public int cNumberNonGaiaPlayers => players.Count - 1;
	public int cNumberNonSpectatorPlayers => players.Count - 1;

	internal static void print(FormattableString line) { Console.WriteLine(FormattableString.Invariant(line)); }

	public void GetTerrain(string name) {
		waterType = name + " Water";
		forestType = name + " Forest";
		baseMix = name + " Mix";
	}
	public void SetStatusText(string text, float progress) { print($"status {progress:0.00} {text}"); }
	public void Info(string text) { print($"info {text}"); }
	public int VariableGet(string name, int defaultValue) { return Variables.TryGetValue(name, out int value) ? value : defaultValue; }

	public void SetMapSize(int xMeters, int zMeters) {
		MapSizeX = xMeters;
		MapSizeZ = zMeters;
		print($"map size {xMeters} x {zMeters} m");
	}
	public void SetMapElevationParameters(ElevationType type, float frequency, int octaves, float persistence, float variation) {}
	public void InitializeAsWater(string type, float height, float variation) {
		Water = type;
		print($"map water {type}");
	}
	public void SetMapType(string type) {
		MapTypes.Add(type);
		print($"map type {type}");
	}

	public bool IsPlayerHuman(int playerID) { return players.TryGetValue(playerID, out Player p) && p.Human; }
	public int GetPlayerTeam(int playerID) { return players.TryGetValue(playerID, out Player p) ? p.Team : -1; }
	public string GetPlayerCiv(int playerID) { return players[playerID].Civ; }
	public void PlacePlayer(int playerID, float xFraction, float zFraction) {
		players[playerID].X = xFraction;
		players[playerID].Z = zFraction;
	}
	public float PlayerLocXFraction(int playerID) { return players[playerID].X; }
	public float PlayerLocZFraction(int playerID) { return players[playerID].Z; }
	public void SetPlayerResource(int playerID, string resource, float amount) {
		Resources[(playerID, resource)] = amount;
		print($"resource player {playerID} {resource} {amount}");
	}

	// A tile is 2 m by 2 m.
	public float AreaTilesToFraction(int tiles) { return tiles * 4.0f / (MapSizeX * MapSizeZ); }
	public float XMetersToFraction(float meters) { return meters / MapSizeX; }
	public float ZMetersToFraction(float meters) { return meters / MapSizeZ; }
	public float XFractionToMeters(float fraction) { return fraction * MapSizeX; }
	public float ZFractionToMeters(float fraction) { return fraction * MapSizeZ; }

	public int RandInt(int min, int max) { return random.Next(min, max + 1); }
	public float RandFloat(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

	public Area FindArea(string name) { return areasByName.GetValueOrDefault(name); }
	internal void register(Area area) {
		areasByName[area.Name] = area;
		Areas.Add(area);
	}
	public void GetUnitPosition(int unit, out float x, out float z) {
		x = Units[unit - 1].X;
		z = Units[unit - 1].Z;
	}
	internal int placeUnit(int playerID, string protounit, string def, float x, float z) {
		PlacedUnit unit = new PlacedUnit(Units.Count + 1, playerID, protounit, def, x, z);
		Units.Add(unit);
		print($"unit {unit.Id} {protounit} ({def}) owner {playerID} at ({x:0.0}, {z:0.0}) m");
		return unit.Id;
	}

	public int CreateTrigger(string name) {
		currentTrigger = new Trigger(Triggers.Count, name);
		Triggers.Add(currentTrigger);
		print($"trigger {currentTrigger.Id} {name}");
		return currentTrigger.Id;
	}
	public void SwitchToTrigger(int id) { currentTrigger = Triggers[id]; }
	public void SetTriggerRunImmediately(bool runImmediately) { currentTrigger.RunImmediately = runImmediately; }
	public string GetTriggerLocationString(float xMeters, float zMeters) { return FormattableString.Invariant($"{xMeters:0.##},0,{zMeters:0.##}"); }
	public void TriggerEffect_AIFunc(int playerID, string function, int argument) { effect("AIFunc", playerID, function, argument); }
	public void TriggerEffect_UnitCreate(int playerID, string protounit, string location) { effect("UnitCreate", playerID, protounit, location); }
	public void TriggerEffect_PlayerSetAge(int playerID, int age) { effect("PlayerSetAge", playerID, "age", age); }
	public void TriggerEffect_SetTechStatus(int playerID, int tech, int status) { effect("SetTechStatus", playerID, tech.ToString(), status); }
	public void TriggerEffect_ModifyProtounit(int playerID, string protounit, ModifyProtoUnitFields field, float value) {
		effect("ModifyProtounit", playerID, protounit, FormattableString.Invariant($"{field} {value}"));
	}
	void effect(string kind, int playerID, string target, object value) {
		TriggerEffect e = new TriggerEffect(kind, playerID, target, FormattableString.Invariant($"{value}"));
		currentTrigger.Effects.Add(e);
		print($"effect [{currentTrigger.Name}] {kind} player {playerID} {target} {e.Value}");
	}
}

public class Area {
	readonly RandomMap map = RandomMap.current;
	float minSize, maxSize;
	(float, float)? location, playerLocation;

	public string Name { get; }
	public Area Parent { get; private set; }
	public int Owner { get; private set; }
	public float X { get; private set; }
	public float Z { get; private set; }
	public float Size { get; private set; }
	public List<Class> Classes { get; } = new List<Class>();

	public Area(string name) { Name = name; }
	public Area CreateChildArea(string name) { return new Area(name) { Parent = this }; }
	public void SetAsPlayersArea(int playerID) { Owner = playerID; }
	public void SetToPlayerLoc(int playerID) { playerLocation = (map.PlayerLocXFraction(playerID), map.PlayerLocZFraction(playerID)); }
	public void SetLocation(float xFraction, float zFraction) { location = (xFraction, zFraction); }
	public void SetSize(float minFraction, float maxFraction) {
		minSize = minFraction;
		maxSize = maxFraction;
	}
	public void AddToClass(Class areaClass) { Classes.Add(areaClass); }

	public bool Build() {
		if(map.CannotFit != null && map.CannotFit(Name)) {
			RandomMap.print($"area {Name} failed");
			return false;
		}
		Size = map.RandFloat(minSize, maxSize);
		(X, Z) = location ?? playerLocation ?? (Parent != null ? (Parent.X, Parent.Z) : (map.RandFloat(0, 1), map.RandFloat(0, 1)));
		map.register(this);
		RandomMap.print($"area {Name} parent {Parent?.Name ?? "-"} owner {Owner} centre ({X:0.000}, {Z:0.000}) size {Size:0.0000} classes {string.Join(",", Classes.Select(c => c.Name))}");
		return true;
	}

	// Shape, height, forest and constraint settings: the stand-in draws no terrain and checks no constraint.
	public void AddConstraint(Constraint constraint) {}
	public void SetWarnFailure(bool warn) {}
	public void SetQuest(bool quest) {}
	public void SetCoherence(float coherence) {}
	public void SetSmoothDistance(int distance) {}
	public void SetMinBlobs(int blobs) {}
	public void SetMaxBlobs(int blobs) {}
	public void SetMinBlobDistance(float distance) {}
	public void SetMaxBlobDistance(float distance) {}
	public void SetBlobParams(int minBlobs, int maxBlobs, float minBlobDistance, float maxBlobDistance) {}
	public void AddInfluencePoint(float xFraction, float zFraction) {}
	public void SetBaseHeight(float height) {}
	public void SetHeightBlend(int blend) {}
	public void SetMix(string mix) {}
	public void SetElevationType(ElevationType type) {}
	public void SetElevationNoiseParams(float frequency, int octaves, float persistence, float variation, float scale) {}
	public void SetForestType(string type) {}
	public void SetForestDensity(float density) {}
	public void SetForestClumpiness(float clumpiness) {}
	public void SetForestUnderbrush(float underbrush) {}
}

public class ObjectDef {
	readonly RandomMap map = RandomMap.current;
	readonly string name;
	readonly List<(string protounit, int count, float clusterDistance)> items = new List<(string, int, float)>();
	readonly List<int> placed = new List<int>();
	float minDistance, maxDistance;

	public ObjectDef(string name) { this.name = name; }
	public void AddItem(string protounit, int count, float clusterDistance) { items.Add((protounit, count, clusterDistance)); }
	public void SetMinDistance(float meters) { minDistance = meters; }
	public void SetMaxDistance(float meters) { maxDistance = meters; }
	// The stand-in checks no constraint and keeps every rotation.
	public void AddConstraint(Constraint constraint) {}
	public void SetForceFullRotation(bool force) {}

	// Each placement picks a point between the min and max distance from (x, z); an item's first unit
	// stands on it and the rest within the item's cluster distance of it.
	public void PlaceAtLoc(int playerID, float xFraction, float zFraction, int count) {
		for(int n = 0; n < count; n++) {
			float angle = map.RandFloat(0, 2 * MathF.PI);
			float distance = map.RandFloat(minDistance, maxDistance);
			float x = map.XFractionToMeters(xFraction) + distance * MathF.Cos(angle);
			float z = map.ZFractionToMeters(zFraction) + distance * MathF.Sin(angle);
			foreach(var item in items) {
				for(int k = 0; k < item.count; k++) {
					float spread = (k == 0) ? 0.0f : map.RandFloat(0, item.clusterDistance);
					float spreadAngle = map.RandFloat(0, 2 * MathF.PI);
					placed.Add(map.placeUnit(playerID, item.protounit, name, x + spread * MathF.Cos(spreadAngle), z + spread * MathF.Sin(spreadAngle)));
				}
			}
		}
	}
	public int GetNumberUnitsPlaced() { return placed.Count; }
	public int GetUnitPlaced(int index) { return placed[index]; }
}

public class Grouping {
	readonly RandomMap map = RandomMap.current;
	readonly string name, path;

	public Grouping(string name, string path) {
		this.name = name;
		this.path = path;
	}
	// Rotation, spacing and classes: the stand-in places a grouping at its point.
	public void AddToClass(Class groupingClass) {}
	public void SetGroupingPlaceOffMapOK(bool ok) {}
	public void SetRotationType(GroupingRotationType type) {}
	public void SetRotateUnitOrientations(bool rotate) {}
	public void SetMinDistance(float meters) {}
	public void SetMaxDistance(float meters) {}

	public int PlaceAtLoc(int playerID, float xFraction, float zFraction, int count) {
		for(int n = 0; n < count; n++) {
			map.Groupings.Add(new PlacedGrouping(name, path, playerID, xFraction, zFraction));
			RandomMap.print($"grouping {name} ({path}) owner {playerID} at ({xFraction:0.000}, {zFraction:0.000})");
		}
		return count;
	}
}
