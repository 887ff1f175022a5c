/*
 * Holds the script's shared lookup tables and map state, and the helpers its generation steps
 * call: sizes, distances, per-player resource counts, mine protounits, civilisation unit roles,
 * the classes and constraints used for placement, Gaia placement wrappers and
 * civilisation-prefixed unit names. createRandomMapClasses has to run before createMapConstraints,
 * because the class constraints store the Class references present when they are built. Each
 * placement wrapper (mines, fish, huntables) passes its work to placeGaiaGroups, which builds one
 * ObjectDef per call and places groups for player 0 around a point given in map fractions. Unit
 * names are a role prefixed with the player's civ, e.g. "No" and "Bldg_Dock" give "No_Bldg_Dock".
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap {

	enum mapLoaderMapTypes { eDuelingIslandsMapType }
	/// <summary>
	/// Each mapMineSizes value is a row index into mineProtounits; eMaxMine is 0 and picks the
	/// table's only row.
	/// </summary>
	enum mapMineSizes { eMaxMine }

	// Base naval map sizes in metres, one per map size, and their scale for one to four players a team.
	const int navalMapSizeBaseSmall = 600;
	const int navalMapSizeBaseMedium = 700;
	const int navalMapSizeBaseLarge = 800;
	const int navalMapSizeBaseHuge = 900;
	const float navalMapSizeScaleTeamOfOne = 0.8f;
	const float navalMapSizeScaleTeamOfTwo = 1.0f;
	const float navalMapSizeScaleTeamOfThree = 1.2f;
	const float navalMapSizeScaleTeamOfFour = 1.4f;

	// Distances in metres.
	const float cAvoidHillDist = 10.0f;
	const float cPredatorVsPredatorDist = 40.0f;
	const float cFishVsFishDist = 12.0f;
	const float cCliffVsCliffDist = 8.0f;

	// Per player, one row per resource setting (0 low, 1 standard, 2 high). Columns: 0 gold mines,
	// 1 stone mines, 2 forests, 3 deer groups, 4 sheep groups, 5 predators, 6 dangerous huntables,
	// 7 berry bushes, 8 extra food, 9 shore fish, 10 deep-water fish.
	public static readonly int[,] navalMapResourcesTable = {
		{ 1, 1, 3, 2, 1, 1, 1, 1, 0, 2, 1 },
		{ 2, 1, 4, 3, 2, 1, 1, 2, 1, 3, 2 },
		{ 3, 2, 5, 4, 3, 2, 2, 3, 2, 4, 3 }
	};

	// Mine protounits, one row per mapMineSizes value: gold, then stone.
	static readonly string[,] mineProtounits = { { "MineGold", "MineStone" } };

	// The units that a civilisation's first dock and first barracks train, one row per age from 1, and
	// its units of high population cost: roles shared by every civilisation, each behind its prefix.
	static readonly string[][] dockUnitsByAge = { new string[] { "Nav_UtilityBoat", "Nav_Scout" }, new string[] { "Nav_Archer", "Nav_Warship" } };
	/// <summary>
	/// Both unit tables are read as [age - 1][index - 1] by the UtilsCH_GetCivUnitBuiltBy_ helpers,
	/// so they cover ages 1 and 2 and indices 1 and 2.
	/// </summary>
	static readonly string[][] barracksUnitsByAge = { new string[] { "Inf_Spearman", "Inf_Archer" }, new string[] { "Inf_Swordsman", "Inf_Champion" } };
	/// <summary>
	/// Bare roles with no civ prefix; UtilsCH_GetHighPopCostUnits adds the prefix per player.
	/// </summary>
	static readonly string[] highPopCostRoles = { "Nav_Warship", "Inf_Champion" };

	int[] mapSizeArray;
	bool isMapSkirmish;
	List<Area> navalPlayerIslands = new List<Area>();

	Class mClassIsland, mClassPlayer, mClassForest, playerGroupingClass, cStorehouseClass;

	Constraint mAvoidAll, mAvoidWater, mAvoidLand, mAvoidForest, mForestAvoidWater, mForestVsForest;
	Constraint mMediumPlayerConstraint, mFarPlayerConstraint, mDeerPlayerGroupingConstraint;
	Constraint mGoldVsGold, mStoneVsStone, mDeerVsDeer, mDeerVsGold, mDeerVsStone, mDeerVsTree;
	Constraint mPredatorVsPredator, mPredatorVsForest, mDangerousVsDangerous, mDangerousVsForest;
	Constraint mBerryVsBerry, mBerryVsForest, mFishVsFish, mFishNearShore;

	/// <summary>
	/// Of these classes, mClassForest, mClassPlayer and playerGroupingClass feed the constraints
	/// built in createMapConstraints; mClassIsland is not used there.
	/// </summary>
	void createRandomMapClasses() {
		mClassIsland = new Class("Islands");
		mClassPlayer = new Class("Players");
		mClassForest = new Class("Forests");
		playerGroupingClass = new Class("Player groupings");
	}

	void createMapConstraints(float avoidAllDist, float avoidWaterDist, float fishVsFishDist, float farPlayerDist, float mediumPlayerDist,
		float deerPlayerGroupingDist, float avoidForestDist, float forestVsForestDist, float goldVsGoldDist, float stoneVsStoneDist,
		float deerVsDeerDist, float deerVsMineDist, float dangerousVsDangerousDist, float berryVsBerryDist, float deerVsTreeDist,
		float predatorVsForestDist, float berryVsForestDist, float predatorVsPredatorDist, float forestAvoidWaterDist,
		float avoidLandDist, float fishNearShoreDist, int settingMapSize) {
		// Mine-type constraints always use the eMaxMine row, so they name the same protounits that
		// createGoldMine and createStoneMine place when given eMaxMine.
		string goldMine = mineProtounits[(int)mapMineSizes.eMaxMine, 0];
		string stoneMine = mineProtounits[(int)mapMineSizes.eMaxMine, 1];

		mAvoidAll = new TypeDistanceConstraint("avoid all", "All", avoidAllDist);
		mAvoidWater = new TerrainDistanceConstraint("avoid water", "Water", true, avoidWaterDist);
		mAvoidLand = new TerrainDistanceConstraint("avoid land", "Land", true, avoidLandDist);
		mAvoidForest = new ClassDistanceConstraint("avoid forest", mClassForest, avoidForestDist);
		mForestAvoidWater = new TerrainDistanceConstraint("forest avoid water", "Water", true, forestAvoidWaterDist);
		mForestVsForest = new ClassDistanceConstraint("forest vs forest", mClassForest, forestVsForestDist);
		mMediumPlayerConstraint = new ClassDistanceConstraint("medium from players", mClassPlayer, mediumPlayerDist);
		mFarPlayerConstraint = new ClassDistanceConstraint("far from players", mClassPlayer, farPlayerDist);
		mDeerPlayerGroupingConstraint = new ClassDistanceConstraint("deer vs player groupings", playerGroupingClass, deerPlayerGroupingDist);
		mGoldVsGold = new TypeDistanceConstraint("gold vs gold", goldMine, goldVsGoldDist);
		mStoneVsStone = new TypeDistanceConstraint("stone vs stone", stoneMine, stoneVsStoneDist);
		mDeerVsDeer = new TypeDistanceConstraint("deer vs deer", "Deer", deerVsDeerDist);
		// deerVsMineDist serves both the deer-vs-gold and the deer-vs-stone constraint.
		mDeerVsGold = new TypeDistanceConstraint("deer vs gold", goldMine, deerVsMineDist);
		mDeerVsStone = new TypeDistanceConstraint("deer vs stone", stoneMine, deerVsMineDist);
		mDeerVsTree = new ClassDistanceConstraint("deer vs tree", mClassForest, deerVsTreeDist);
		mPredatorVsPredator = new TypeDistanceConstraint("predator vs predator", "Wolf", predatorVsPredatorDist);
		mPredatorVsForest = new ClassDistanceConstraint("predator vs forest", mClassForest, predatorVsForestDist);
		mDangerousVsDangerous = new TypeDistanceConstraint("dangerous vs dangerous", "Boar", dangerousVsDangerousDist);
		// Reuses predatorVsForestDist, so dangerous huntables keep the same forest distance as
		// predators; no separate parameter exists.
		mDangerousVsForest = new ClassDistanceConstraint("dangerous vs forest", mClassForest, predatorVsForestDist);
		mBerryVsBerry = new TypeDistanceConstraint("berry vs berry", "BerryBush", berryVsBerryDist);
		mBerryVsForest = new ClassDistanceConstraint("berry vs forest", mClassForest, berryVsForestDist);
		mFishVsFish = new TypeDistanceConstraint("fish vs fish", "Fish", fishVsFishDist);
		mFishNearShore = new TerrainMaxDistanceConstraint("fish near shore", "Land", true, fishNearShoreDist);
	}

	/// <summary>
	/// size selects the mineProtounits row and column 0 the gold protounit (column 1 is stone in
	/// createStoneMine); each mine is a group of one, tried once.
	/// </summary>
	void createGoldMine(List<Constraint> constraints, string name, int count, float minDistance, float maxDistance, float x, float z, mapMineSizes size) {
		placeGaiaGroups(constraints, name, mineProtounits[(int)size, 0], 1, count, 1, minDistance, maxDistance, x, z);
	}

	void createStoneMine(List<Constraint> constraints, string name, int count, float minDistance, float maxDistance, float x, float z, mapMineSizes size) {
		placeGaiaGroups(constraints, name, mineProtounits[(int)size, 1], 1, count, 1, minDistance, maxDistance, x, z);
	}

	/// <summary>
	/// Shore and deep-water fish are placed the same way; only the name the caller passes, which
	/// becomes the def of each placed fish, tells them apart.
	/// </summary>
	void createShoreFish(List<Constraint> constraints, string name, int count, float minDistance, float maxDistance, float x, float z) {
		placeGaiaGroups(constraints, name, "Fish", 1, count, 1, minDistance, maxDistance, x, z);
	}

	void createWaterFish(List<Constraint> constraints, string name, int count, float minDistance, float maxDistance, float x, float z) {
		placeGaiaGroups(constraints, name, "Fish", 1, count, 1, minDistance, maxDistance, x, z);
	}

	/// <summary>
	/// Sheep come in pairs and deer in threes, both from 0 out to dDeerTotal around the sheep
	/// location with dAttempts tries per group; " sheep" and " deer" are appended so the two defs
	/// keep separate names.
	/// </summary>
	void createSkirmishHuntables(List<Constraint> constraints, string name, int dAttempts, int dSheepGroups, int dDeerGroups, float dDeerTotal, float sheeploc_X, float sheeploc_Z) {
		placeGaiaGroups(constraints, name + " sheep", "Sheep", 2, dSheepGroups, dAttempts, 0.0f, dDeerTotal, sheeploc_X, sheeploc_Z);
		placeGaiaGroups(constraints, name + " deer", "Deer", 3, dDeerGroups, dAttempts, 0.0f, dDeerTotal, sheeploc_X, sheeploc_Z);
	}

	// Places count groups of groupSize units for Gaia between minDistance and maxDistance (map fractions)
	// from (x, z) under the constraints, trying each group up to attempts times.
	void placeGaiaGroups(List<Constraint> constraints, string name, string protounit, int groupSize, int count, int attempts, float minDistance, float maxDistance, float x, float z) {
		// A fresh def per call, so GetNumberUnitsPlaced below counts only this call's units.
		ObjectDef groups = new ObjectDef(name);
		groups.AddItem(protounit, groupSize, 4.0f);
		// Both distances are map fractions converted with the X size alone, so on a non-square map
		// they scale by X in every direction; 0.1 on a 650 m map gives 65 m.
		groups.SetMinDistance(XFractionToMeters(minDistance));
		groups.SetMaxDistance(XFractionToMeters(maxDistance));
		foreach(Constraint constraint in constraints) {
			groups.AddConstraint(constraint);
		}
		// Each group gets up to attempts tries, and a try counts as a success when the def's
		// placed total rises, which ends the inner loop. With attempts 0 nothing is placed, and a
		// group that fails every try is dropped, so fewer than count groups can result.
		for(int i = 0; i < count; i++) {
			int placed = groups.GetNumberUnitsPlaced();
			for(int attempt = 0; attempt < attempts && groups.GetNumberUnitsPlaced() == placed; attempt++) {
				// Player 0 is Gaia; each try asks for one placement.
				groups.PlaceAtLoc(0, x, z, 1);
			}
		}
	}

	/// <summary>
	/// Splits total over the four quadrants, the remainder going to the first ones, and calls place with
	/// each quadrant's direction from the centre (-1 or +1 on X and Z), its index 0 to 3 and its count;
	/// a quadrant whose count is 0 is not called.
	/// </summary>
	public void PlaceResourceInQuadrants(int total, Action<float, float, int, int> place) {
		for(int index = 0; index < 4; index++) {
			// Worked case, total 10: 10 / 4 = 2 each and 10 % 4 = 2 extra, so quadrants 0 and 1
			// get 3 and quadrants 2 and 3 get 2. A negative total gives counts of 0 or less, so
			// nothing is called.
			int count = total / 4 + ((index < total % 4) ? 1 : 0);
			if(count > 0) {
				// Index 0 is (-1, -1), 1 is (+1, -1), 2 is (-1, +1) and 3 is (+1, +1): the low bit
				// picks the X side and index below 2 the negative Z side.
				place((index % 2 == 0) ? -1.0f : 1.0f, (index < 2) ? -1.0f : 1.0f, index, count);
			}
		}
	}

	/// <summary>
	/// Civ "Gr" with role "Eco_Villager" gives "Gr_Eco_Villager"; the civ comes from the engine's
	/// lobby data, so the result depends on the player.
	/// </summary>
	string civUnit(int playerID, string role) {
		return GetPlayerCiv(playerID) + "_" + role;
	}

	string UtilsCH_GetCivFactory_NAV01(int playerID) { return civUnit(playerID, "Bldg_Dock"); }
	string UtilsCH_GetGuardtower(int playerID) { return civUnit(playerID, "Bldg_GuardTower"); }
	string UtilsCH_GetUtilityBoat(int playerID) { return civUnit(playerID, dockUnitsByAge[0][0]); }
	string UtilsCH_GetVillager(int playerID) { return civUnit(playerID, "Eco_Villager"); }
	string UtilsCH_GetHouse(int playerID) { return civUnit(playerID, "Bldg_House"); }
	string UtilsCH_GetTownCenter(int playerID) { return civUnit(playerID, "Bldg_TownCenter"); }
	/// <summary>
	/// age and index count from 1: age 2, index 2 on the dock table is Nav_Warship. Only ages 1 and
	/// 2 and indices 1 and 2 exist, and anything else throws IndexOutOfRangeException.
	/// </summary>
	string UtilsCH_GetCivUnitBuiltBy_NAV01(int playerID, int age, int index) { return civUnit(playerID, dockUnitsByAge[age - 1][index - 1]); }
	string UtilsCH_GetCivUnitBuiltBy_INF01(int playerID, int age, int index) { return civUnit(playerID, barracksUnitsByAge[age - 1][index - 1]); }
	/// <summary>
	/// Builds a new array on each call, one prefixed name per role, in highPopCostRoles order.
	/// </summary>
	string[] UtilsCH_GetHighPopCostUnits(int playerID) { return Array.ConvertAll(highPopCostRoles, (string role) => civUnit(playerID, role)); }
}
