using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RMScriptTests {

	// The scenario's lobby as the example gives it, then Main().
	static RMScript run(bool humanThree, Predicate<string> cannotFit = null) {
		Console.SetOut(TextWriter.Null);
		RMScript map = new RMScript() { CannotFit = cannotFit };
		// Seed 7 fixes every RandFloat and RandInt draw, so positions and counts repeat between
		// runs.
		map.SetSeed(7);
		map.AddPlayer(1, 1, true, "Gr");
		if(humanThree) {
			map.AddPlayer(3, 1, true, "Gr");
		}
		// Enemies 2 and 5 share civ "No" and team 2 with player 4 ("Ce"). Without player 3 the IDs
		// are 0, 1, 2, 4, 5, so cNumberPlayers is 6 while cNumberNonGaiaPlayers is 4.
		map.AddPlayer(2, 2, false, "No");
		map.AddPlayer(4, 2, false, "Ce");
		map.AddPlayer(5, 2, false, "No");
		map.Main();
		return map;
	}

	/// <summary>
	/// Order is Food, Wood, Gold, Stone; a resource the script never set throws
	/// KeyNotFoundException instead of reading as 0.
	/// </summary>
	static float[] resources(RMScript map, int playerID) {
		return new[] { "Food", "Wood", "Gold", "Stone" }.Select(r => map.Resources[(playerID, r)]).ToArray();
	}

	static int count(RMScript map, string protounit) {
		return map.Units.Count(u => u.Protounit == protounit);
	}

	/// <summary>
	/// Plane distance over X and Z, in whatever unit the two points share.
	/// </summary>
	static double distance(float x1, float z1, float x2, float z2) {
		return Math.Sqrt((x1 - x2) * (x1 - x2) + (z1 - z2) * (z1 - z2));
	}

	/// <summary>
	/// Matches neutral islands only: "Island Player1" has a space and "Island3forest" a suffix, so
	/// neither passes the anchored pattern.
	/// </summary>
	static List<Area> islands(RMScript map) {
		return map.Areas.Where(a => Regex.IsMatch(a.Name, @"^Island\d+$")).ToList();
	}

	/// <summary>
	/// Single throws unless exactly one trigger has this name, so a duplicated name also fails the
	/// test.
	/// </summary>
	static Trigger trigger(RMScript map, string name) {
		return map.Triggers.Single(t => t.Name == name);
	}

	/// <summary>
	/// The map types must appear in this order, as SetMapType appends them; the water name has the
	/// form GetTerrain builds, a terrain name followed by " Water".
	/// </summary>
	[Fact]
	public void MapIsA650MetreWaterMapForNavalAI() {
		RMScript map = run(false);
		Assert.Equal((650, 650), (map.MapSizeX, map.MapSizeZ));
		Assert.Equal("Greek Coast Water", map.Water);
		Assert.Equal(new[] { "water", "AIFishingUseful", "AITransportRequired" }, map.MapTypes);
	}

	/// <summary>
	/// With player 3 on team 1, each human island is 0.75 of an enemy's, human resources halve from
	/// 1200 to 600 and enemy ones double from 600 to 1200, and mine counts double from 2 to 4.
	/// Humans get 0 stone in both cases.
	/// </summary>
	[Fact]
	public void HumanPlayerThreeSplitsTheStartIslandAndTheResources() {
		RMScript solo = run(false);
		Area centre = solo.FindArea("Island Player1");
		Assert.Equal((0.5f, 0.5f), (centre.X, centre.Z));
		Assert.Null(solo.FindArea("Island Player3"));
		Assert.Equal(new[] { 1200f, 1200f, 1200f, 0f }, resources(solo, 1));
		Assert.Equal(new[] { 600f, 600f, 600f, 600f }, resources(solo, 2));
		Assert.Equal(new[] { 600f, 600f, 600f, 600f }, resources(solo, 5));
		Assert.Equal((2, 2), (count(solo, "MineGold"), count(solo, "MineStone")));

		RMScript duo = run(true);
		float fullSize = duo.FindArea("Island Player2").Size;
		// The sizes are floats drawn from RandFloat, so they are compared to five decimal places.
		Assert.Equal(0.75f * fullSize, duo.FindArea("Island Player1").Size, 5);
		Assert.Equal(0.75f * fullSize, duo.FindArea("Island Player3").Size, 5);
		Assert.Equal(new[] { 600f, 600f, 600f, 0f }, resources(duo, 1));
		Assert.Equal(new[] { 600f, 600f, 600f, 0f }, resources(duo, 3));
		Assert.Equal(new[] { 1200f, 1200f, 1200f, 1200f }, resources(duo, 2));
		Assert.Equal(new[] { 1200f, 1200f, 1200f, 1200f }, resources(duo, 5));
		Assert.Equal((4, 4), (count(duo, "MineGold"), count(duo, "MineStone")));
	}

	[Fact]
	public void EnemyBasesHoldDocksTowersPatrolsAndUnitsOfPlayerTwosCiv() {
		RMScript map = run(false);
		List<PlacedUnit> docks = map.Units.Where(u => u.Protounit == "No_Bldg_Dock").ToList();
		List<PlacedUnit> towers = map.Units.Where(u => u.Protounit == "No_Bldg_GuardTower").ToList();
		Assert.Equal(4, docks.Count);
		Assert.Equal(8, towers.Count);
		foreach(PlacedUnit dock in docks) {
			// A tower counts when it stands 10 to 15 m from the dock, with 0.01 m of slack for
			// float error; each dock needs at least two.
			Assert.True(towers.Count(t => distance(t.X, t.Z, dock.X, dock.Z) is >= 9.99 and <= 15.01) >= 2);
		}
		foreach(int enemy in new[] { 2, 5 }) {
			// Start positions are map fractions; multiplying by 650 gives metres, matching the
			// unit records.
			float startX = map.PlayerLocXFraction(enemy) * 650, startZ = map.PlayerLocZFraction(enemy) * 650;
			Assert.Equal(2, docks.Count(d => d.Owner == enemy && distance(d.X, d.Z, startX, startZ) < 130));
			for(int point = 1; point <= 4; point++) {
				Assert.Single(map.Units, u => u.Owner == enemy && u.Protounit == "AINavalPoint" + point);
			}
			List<PlacedUnit> army = map.Units.Where(u => u.Owner == enemy && (u.Def == "ship" || u.Def == "starting infantry")).ToList();
			// 31 units across the "ship" and "starting infantry" defs, of which 10 are villagers
			// and 4 houses.
			Assert.Equal(7 + 24, army.Count);
			Assert.All(army, u => Assert.StartsWith("No_", u.Protounit));
			Assert.Equal(10, army.Count(u => u.Protounit == "No_Eco_Villager"));
			Assert.Equal(4, army.Count(u => u.Protounit == "No_Bldg_House"));
		}
	}

	[Fact]
	public void NeutralIslandsKeepTheirSpacingAndHoldAForestAndAGrove() {
		RMScript map = run(false);
		List<Area> placed = islands(map);
		// Island centres are fractions and must lie more than 0.275 from the map centre and from
		// each enemy start, and more than 0.225 from one another. Each island also needs a child
		// forest named after it and a grouping of the same name owned by player 4.
		Assert.InRange(placed.Count, 1, 7);
		foreach(Area island in placed) {
			Assert.True(distance(island.X, island.Z, 0.5f, 0.5f) > 0.275);
			foreach(int enemy in new[] { 2, 5 }) {
				Assert.True(distance(island.X, island.Z, map.PlayerLocXFraction(enemy), map.PlayerLocZFraction(enemy)) > 0.275);
			}
			Assert.All(placed.Where(other => other != island), other => Assert.True(distance(island.X, island.Z, other.X, other.Z) > 0.225));
			Assert.Same(island, map.FindArea(island.Name + "forest").Parent);
			Assert.Equal(4, map.Groupings.Single(g => g.Name == island.Name).Owner);
		}
		Assert.Contains(map.Areas, a => a.Name.StartsWith("Sandbar"));

		// CannotFit rejects every neutral island, so their Build returns false and no forest
		// children follow, while sandbars are still built.
		RMScript unfit = run(false, name => Regex.IsMatch(name, @"^Island\d+$"));
		Assert.DoesNotContain(unfit.Areas, a => a.Name.StartsWith("Island") && a.Name.EndsWith("forest"));
		Assert.Contains(unfit.Areas, a => a.Name.StartsWith("Sandbar"));
	}

	[Fact]
	public void FishTotalTheTableCountsTimesTheNonGaiaPlayers() {
		// With player 3 present there are five non-Gaia players, so row 1 (standard) gives 3 × 5 =
		// 15 shore fish and 2 × 5 = 10 deep-water fish.
		RMScript map = run(true);
		Assert.Equal(RMScript.navalMapResourcesTable[1, 9] * 5, map.Units.Count(u => u.Owner == 0 && u.Protounit == "Fish" && u.Def.StartsWith("shore fish")));
		Assert.Equal(RMScript.navalMapResourcesTable[1, 10] * 5, map.Units.Count(u => u.Owner == 0 && u.Protounit == "Fish" && u.Def.StartsWith("water fish")));
	}

	[Fact]
	public void TriggersGiveTheEnemyAITheIslandsAndBoostTheGroves() {
		RMScript map = run(false);
		List<Area> placed = islands(map);
		List<TriggerEffect> ai = trigger(map, "AI func").Effects;
		foreach(int enemy in new[] { 2, 5 }) {
			// Reads one AI function's values for this enemy, in the order the effects were added.
			Func<string, IEnumerable<int>> values = function => ai.Where(e => e.Player == enemy && e.Target == function).Select(e => int.Parse(e.Value));
			Assert.Equal(new[] { placed.Count }, values("initializeArrays"));
			// X and Z go in island order as truncated metres, e.g. a centre at 0.3 gives 195.
			Assert.Equal(placed.Select(a => (int)(a.X * 650f)), values("addXCoord"));
			Assert.Equal(placed.Select(a => (int)(a.Z * 650f)), values("addZCoord"));
			// addRandomIndex may come in any order but has to be a permutation of 0 to count - 1.
			Assert.Equal(Enumerable.Range(0, placed.Count), values("addRandomIndex").OrderBy(i => i));
			// The interval is 100 + 10 × player: 120 for player 2 and 150 for player 5.
			Assert.Equal(new[] { 100 + enemy * 10 }, values("setAttackCheckInterval"));
		}
		Assert.Equal(placed.Count, trigger(map, "spyglass").Effects.Count(e => e.Kind == "UnitCreate" && e.Target == "SpyglassRevealer"));
		Trigger ageUp = trigger(map, "age up");
		Assert.True(ageUp.RunImmediately);
		// Player 4 gets no age effect, and the order 1, 2, 5 is checked as well.
		Assert.Equal(new[] { 1, 2, 5 }, ageUp.Effects.Where(e => e.Kind == "PlayerSetAge").Select(e => e.Player));
		foreach(int enemy in new[] { 2, 5 }) {
			// Records compare by value, so a newly built TriggerEffect matches; the float 60
			// formats as "60".
			Assert.Contains(new TriggerEffect("ModifyProtounit", enemy, "No_Bldg_TownCenter", "PopCapAddition 60"), trigger(map, "UNIT_POP_FIXER_P" + enemy).Effects);
		}
		Trigger grove = trigger(map, "Grove LOS Boost");
		Assert.True(grove.RunImmediately);
		// "LOS 20" is the field name followed by the float 20, formatted invariantly.
		Assert.Equal(new TriggerEffect("ModifyProtounit", 4, "Ce_Bldg_SacredGrove", "LOS 20"), grove.Effects.Single());
	}

	[Fact]
	public void VectorDistanceIgnoresY() {
		// dx 3 and dz 4 give 5; the Y gap of 57 must not count.
		Vector<float> a = new Vector<float>() { X = 1, Y = 50, Z = 1 };
		Vector<float> b = new Vector<float>() { X = 4, Y = -7, Z = 5 };
		Assert.Equal(5.0f, new RMScript().VectorDistance(a, b), 5);
	}

	[Fact]
	public void GenerateRandomAttackIndexListIsAPermutation() {
		RMScript map = new RMScript();
		// Checked after sorting, so any order passes; 0 has to give an empty list.
		Assert.Equal(Enumerable.Range(0, 9), map.GenerateRandomAttackIndexList(9).OrderBy(i => i));
		Assert.Empty(map.GenerateRandomAttackIndexList(0));
	}

	[Fact]
	public void PlaceResourceInQuadrantsSplitsTheTotalAndSkipsEmptyQuadrants() {
		RMScript map = new RMScript();
		List<(float, float, int, int)> calls = new List<(float, float, int, int)>();
		Action<float, float, int, int> record = (xDir, zDir, index, count) => calls.Add((xDir, zDir, index, count));

		// 10 = 3 + 3 + 2 + 2 with the remainder going to quadrants 0 and 1; the four direction
		// pairs must all differ and each component must be ±1.
		map.PlaceResourceInQuadrants(10, record);
		Assert.Equal(new[] { 3, 3, 2, 2 }, calls.Select(c => c.Item4));
		Assert.Equal(new[] { 0, 1, 2, 3 }, calls.Select(c => c.Item3));
		Assert.Equal(4, calls.Select(c => (c.Item1, c.Item2)).Distinct().Count());
		Assert.All(calls, c => Assert.True(Math.Abs(c.Item1) == 1 && Math.Abs(c.Item2) == 1));

		calls.Clear();
		// A total of 2 calls only quadrants 0 and 1, one each; quadrants 2 and 3 get 0 and are
		// skipped.
		map.PlaceResourceInQuadrants(2, record);
		Assert.Equal(new[] { (0, 1), (1, 1) }, calls.Select(c => (c.Item3, c.Item4)));

		calls.Clear();
		map.PlaceResourceInQuadrants(0, record);
		Assert.Empty(calls);
	}
}
