/*
 * Generates a naval scenario map. The whole map starts as water; then come player islands, up to
 * seven random large islands with groves, small sandbars, resources, and docks, towers, ships and
 * units for players 2 and 5, and finally triggers that pass island data to those two players' AI
 * functions. Main scales the map size from team size, sets the terrain, then runs
 * createNavalScenarioMap, which builds islands through createNavalPlayerIslands and
 * createNavalScenarioIsland. Players 1 and, if human, 3 share the center, and 2 and 5 hold
 * opposite corners. The list of accepted island centers feeds both the AI attack data and the
 * spyglass reveals.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap {

	/// <summary>
	/// Planar distance using only X and Z, so any Y value is ignored. Example: (0.5, 0.5) to (0.8,
	/// 0.9) gives dx -0.3 and dz -0.4, so the result is 0.5.
	/// </summary>
	public float VectorDistance(Vector<float> a, Vector<float> b)
	{
		float distX = a.X - b.X;
		float distZ = a.Z - b.Z;
		return (float)Math.Sqrt(distX * distX + distZ * distZ);
	}
	
	/// <summary>
	/// Builds the list 0..numAttacks-1, then on each pass takes the entry at RandInt(0, i) out of
	/// the remaining list and appends it to the output, so no index is added twice. A numAttacks of
	/// 0 or less returns an empty list.
	/// </summary>
	public List<int> GenerateRandomAttackIndexList(int numAttacks)
	{
		List<int> indexList = new List<int>();
		for (int i = 0; i < numAttacks; i++)
		{
			indexList.Add(i);
		}

		List<int> randomIndexList = new List<int>();
		for (int i = numAttacks - 1; i >= 0; i--)
		{
			int randomIndex = RandInt(0, i);
			randomIndexList.Add(indexList[randomIndex]);
			indexList.RemoveAt(randomIndex);
		}
		
		return randomIndexList;
	}
	
	/// <summary>
	/// A maxTeam outside 1 to 4 matches no case and keeps scale 1.0, so the base sizes are used
	/// unscaled. The int casts truncate the scaled sizes.
	/// </summary>
	void setNavalMapSizeArray(int maxTeam) {
		
		float scale = 1.0f;
		switch(maxTeam) {
			case 1: {scale = navalMapSizeScaleTeamOfOne; break;}
			case 2: {scale = navalMapSizeScaleTeamOfTwo; break;}
			case 3: {scale = navalMapSizeScaleTeamOfThree; break;}
			case 4: {scale = navalMapSizeScaleTeamOfFour; break;}
		}	
		
		mapSizeArray = new int[]{ 
			(int)(navalMapSizeBaseSmall * scale), //Small - 6x6
			(int)(navalMapSizeBaseMedium * scale), //Medium- 7x7
			(int)(navalMapSizeBaseLarge * scale), //Large - 8x8
			(int)(navalMapSizeBaseHuge * scale)//Huge - 9x9
			};
	}
	
	/// <summary>
	/// The steps run in order: terrain must exist before createNavalScenarioMap builds islands on
	/// it. SetStatusText advances the loading progress from 0.01 to 1.0.
	/// </summary>
	public override void Main() {
		
		SetStatusText("", 0.01f);
		
		int gameMode = VariableGet("Settings-GameMode", 1);
		
		isMapSkirmish = true;

		// Integer division: 4 non-spectator players give a team size of 2, and 5 also give 2.
		setNavalMapSizeArray(cNumberNonSpectatorPlayers/2);

		SetMapSize(650, 650);
		
		setNavalScenarioMapTerrain();
		
		SetStatusText("", 0.100f);
		
		// The last three arguments select row 1 of the resource table, the starting resources and
		// map size 1, which createNavalScenarioMap uses for island size and fish counts.
		createNavalScenarioMap(mapLoaderMapTypes.eDuelingIslandsMapType, navalMapResourcesTable, 1, 1, 1);

		SetStatusText("", 1.000f);
	}
	
	void setNavalScenarioMapTerrain() {
		
		GetTerrain("Greek Coast");
		
		SetMapElevationParameters(ElevationType.ELEVATION_HILL, 0.01f, 5, 0.5f, 4.0f);

		// The whole map starts as water. Every island is later built as an area on top of it.
		InitializeAsWater(this.waterType, 4.0f, 1f);	

		SetMapType("water");
		
		SetMapType("AIFishingUseful");		//for AI visibility
		
		SetMapType("AITransportRequired");		//for AI visibility
		
	}
	
	/// <summary>
	/// Builds the whole scenario in a fixed order: constraints, player areas, player islands,
	/// groupings, resources, AI buildings and patrol points, forests, random islands, sandbars,
	/// mines, fish, units, then triggers. cStorehouseClass must exist before
	/// createNavalScenarioIsland adds groves to it and before avoidIslandCenter refers to it.
	/// </summary>
	void createNavalScenarioMap(mapLoaderMapTypes settingMapType, int[,] mapResourcesTable, int settingStartingResources, int settingMapResources, int settingMapSize) {
		createRandomMapClasses();
		
		cStorehouseClass = new Class("Storehouses");
		createMapConstraints(5.0f, cAvoidHillDist, 10.0f, 100.0f, 70.0f, 60.0f, 10.0f, 30.0f, 40.0f, 60.0f, 25.0f, 5.0f, 30.0f, 20.0f, 20.0f, 25.0f, 10.0f, cPredatorVsPredatorDist, 5.0f, 2.0f, 20.0f, settingMapSize);

		TerrainDistanceConstraint avoidLand = new TerrainDistanceConstraint("Islands avoid land", "Land", true, cPredatorVsPredatorDist);
		ClassDistanceConstraint avoidOtherIslands = new ClassDistanceConstraint("Islands avoid island", mClassIsland, 120.0f);
		avoidOtherIslands.SetBufferDistance(140.0f);
		
		List<Constraint> shipConstraints = new List<Constraint>();
		shipConstraints.Add(avoidLand);
		shipConstraints.Add(avoidOtherIslands);
		

		List<Constraint> DockConstraints = new List<Constraint>();
		DockConstraints.Add(mAvoidAll);
		DockConstraints.Add(mForestAvoidWater);
		DockConstraints.Add(mMediumPlayerConstraint);
		
		List<Constraint> goldConstraints = new List<Constraint>() {mAvoidAll, mMediumPlayerConstraint, mGoldVsGold, mAvoidWater};
		
		List<Constraint> stoneConstraints = new List<Constraint>() {mAvoidAll, mMediumPlayerConstraint, mStoneVsStone, mAvoidWater};

		List<Constraint> deerConstraints = new List<Constraint>();
		deerConstraints.Add(mDeerVsDeer);
		deerConstraints.Add(mDeerVsGold);
		deerConstraints.Add(mDeerVsStone);
		deerConstraints.Add(mDeerVsTree);
		deerConstraints.Add(mAvoidWater);
		deerConstraints.Add(mDeerPlayerGroupingConstraint);
		
		List<Constraint> predatorConstraints = new List<Constraint>();
		predatorConstraints.Add(mAvoidAll);
		predatorConstraints.Add(mAvoidWater);
		predatorConstraints.Add(mPredatorVsPredator);
		predatorConstraints.Add(mPredatorVsForest);
		predatorConstraints.Add(mFarPlayerConstraint);
		
		List<Constraint> bisonConstraints = new List<Constraint>();
		bisonConstraints.Add(mAvoidAll);
		bisonConstraints.Add(mAvoidWater);
		bisonConstraints.Add(mDangerousVsDangerous);
		bisonConstraints.Add(mDangerousVsForest);
		bisonConstraints.Add(mDeerPlayerGroupingConstraint);
		
		List<Constraint> berryConstraints = new List<Constraint>();
		berryConstraints.Add(mAvoidAll);
		berryConstraints.Add(mAvoidWater);
		berryConstraints.Add(mMediumPlayerConstraint);

		List<Constraint> extraFoodConstraints = new List<Constraint>();
		extraFoodConstraints.Add(mAvoidAll);
		extraFoodConstraints.Add(mAvoidWater);
		extraFoodConstraints.Add(mBerryVsBerry);
		extraFoodConstraints.Add(mBerryVsForest);
		extraFoodConstraints.Add(mFarPlayerConstraint);
		
		List<Constraint> shoreFishConstraints = new List<Constraint>() {mFishVsFish, mFishNearShore, mAvoidLand};
		
		List<Constraint> waterFishConstraints = new List<Constraint>() {mFishVsFish, mAvoidLand};
		SetStatusText("", 0.30f);
		// When player 3 is human, players 1 and 3 split the center diagonally. Otherwise player 1
		// has the center alone and player 3 gets no area, island, grouping or age change.
		bool playerThreeIsHuman = IsPlayerHuman(3);
		if(playerThreeIsHuman)
		{
			PlacePlayer(1, 0.465f, 0.535f);
			PlacePlayer(3, 0.535f, 0.465f);
		}
		else
		{
			PlacePlayer(1, 0.5f, 0.5f);
		}
		
		PlacePlayer(2, 0.9f, 0.9f);
		PlacePlayer(5, 0.1f, 0.1f);
		
		// Builds a 100-tile player area for each player not on team 2, skipping player 3 unless
		// human. The same filter is repeated for tree placement below.
		for(int playerID = 1; playerID < cNumberPlayers; playerID++)
		{
			if(GetPlayerTeam(playerID) == 2) {
				continue;
			}
			if(playerID == 3 && playerThreeIsHuman == false) {
				continue;
			}
			Area playerIslandArea = new Area("Player" + playerID);
			playerIslandArea.SetAsPlayersArea(playerID);
			playerIslandArea.SetSize(AreaTilesToFraction(100), AreaTilesToFraction(100));
			playerIslandArea.AddToClass(mClassPlayer);
			playerIslandArea.SetCoherence(1.0f);
			playerIslandArea.SetMinBlobs(1);
			playerIslandArea.SetMaxBlobs(1);
			playerIslandArea.SetToPlayerLoc(playerID);
			playerIslandArea.SetWarnFailure(false);
			playerIslandArea.SetQuest(true);
			playerIslandArea.Build();
		}
		
		// With settingMapSize 1 this is 3400 + 250 = 3650 tiles. When the center is shared, each
		// of the two islands gets 0.75 of that, about 2737 tiles.
		float islandSize = AreaTilesToFraction(3400 + (settingMapSize * 250));
		
		if(playerThreeIsHuman) {
			createNavalPlayerIslands("Island Player1", islandSize * 0.75f, islandSize * 0.75f, 0.5f, 0.475f, 0.525f);
			createNavalPlayerIslands("Island Player3", islandSize * 0.75f, islandSize * 0.75f, 0.5f, 0.525f, 0.475f);
		}
		else
		{
			createNavalPlayerIslands("Island Player1", islandSize, islandSize, 0.5f, 0.5f, 0.5f);
		}
	
		// These names must match the "Island Player" + id lookup in
		// placeNavalScenarioTreesOnIslands.
		createNavalPlayerIslands("Island Player2", islandSize, islandSize, 0.5f, 0.93f, 0.93f);
		createNavalPlayerIslands("Island Player5", islandSize, islandSize, 0.5f, 0.07f, 0.07f);
		// Places a barracks grouping at each start location, with a random cardinal rotation.
		// Players 1, 2 and 5 use the same grouping path.
		Grouping playerOnePlayerCenter = new Grouping("Player 1 Grouping", "Shared_Player1_Age2_Barracks");
		playerOnePlayerCenter.SetGroupingPlaceOffMapOK(true);
		playerOnePlayerCenter.AddToClass(playerGroupingClass);
		playerOnePlayerCenter.SetRotationType(GroupingRotationType.ROTATION_RANDOM_CARDINAL_DIRECTIONS);
		playerOnePlayerCenter.SetRotateUnitOrientations(false);
		playerOnePlayerCenter.PlaceAtLoc(1, PlayerLocXFraction(1), PlayerLocZFraction(1), 1);
		
		Grouping playerTwoPlayerCenter = new Grouping("Player 2 Grouping", "Shared_Player1_Age2_Barracks");
		playerTwoPlayerCenter.SetGroupingPlaceOffMapOK(true);
		playerTwoPlayerCenter.AddToClass(playerGroupingClass);
		playerTwoPlayerCenter.SetRotationType(GroupingRotationType.ROTATION_RANDOM_CARDINAL_DIRECTIONS);
		playerTwoPlayerCenter.SetRotateUnitOrientations(false);
		playerTwoPlayerCenter.PlaceAtLoc(2, PlayerLocXFraction(2), PlayerLocZFraction(2), 1);
		
		Grouping playerFivePlayerCenter = new Grouping("Player 5 Grouping", "Shared_Player1_Age2_Barracks");
		playerFivePlayerCenter.SetGroupingPlaceOffMapOK(true);
		playerFivePlayerCenter.AddToClass(playerGroupingClass);
		playerFivePlayerCenter.SetRotationType(GroupingRotationType.ROTATION_RANDOM_CARDINAL_DIRECTIONS);
		playerFivePlayerCenter.SetRotateUnitOrientations(false);
		playerFivePlayerCenter.PlaceAtLoc(5, PlayerLocXFraction(5), PlayerLocZFraction(5), 1);
		if(playerThreeIsHuman) {
			Grouping playerThreePlayerCenter = new Grouping("Player 3 Grouping", "Shared_Player3_Age2_Barracks");
			playerThreePlayerCenter.SetGroupingPlaceOffMapOK(true);
			playerThreePlayerCenter.AddToClass(playerGroupingClass);
			playerThreePlayerCenter.SetRotationType(GroupingRotationType.ROTATION_RANDOM_CARDINAL_DIRECTIONS);
			playerThreePlayerCenter.SetRotateUnitOrientations(false);
			playerThreePlayerCenter.PlaceAtLoc(3, PlayerLocXFraction(3), PlayerLocZFraction(3), 1);
		}
		
		// A human player 3 halves player 1's starting stock and doubles that of players 2 and 5.
		// Humans always start with no stone.
		if(playerThreeIsHuman) {
			SetPlayerResource(1, "Food", 600.0f);
			SetPlayerResource(1, "Wood", 600.0f);
			SetPlayerResource(1, "Gold", 600.0f);
			SetPlayerResource(1, "Stone", 0.0f);
			SetPlayerResource(3, "Food", 600.0f);
			SetPlayerResource(3, "Wood", 600.0f);
			SetPlayerResource(3, "Gold", 600.0f);
			SetPlayerResource(3, "Stone", 0.0f);
			SetPlayerResource(2, "Food", 1200.0f);
			SetPlayerResource(2, "Wood", 1200.0f);
			SetPlayerResource(2, "Gold", 1200.0f);
			SetPlayerResource(2, "Stone", 1200.0f);
			SetPlayerResource(5, "Food", 1200.0f);
			SetPlayerResource(5, "Wood", 1200.0f);
			SetPlayerResource(5, "Gold", 1200.0f);
			SetPlayerResource(5, "Stone", 1200.0f);
		}
		else
		{
			SetPlayerResource(1, "Food", 1200.0f);
			SetPlayerResource(1, "Wood", 1200.0f);
			SetPlayerResource(1, "Gold", 1200.0f);
			SetPlayerResource(1, "Stone", 0.0f);
			SetPlayerResource(2, "Food", 600.0f);
			SetPlayerResource(2, "Wood", 600.0f);
			SetPlayerResource(2, "Gold", 600.0f);
			SetPlayerResource(2, "Stone", 600.0f);
			SetPlayerResource(5, "Food", 600.0f);
			SetPlayerResource(5, "Wood", 600.0f);
			SetPlayerResource(5, "Gold", 600.0f);
			SetPlayerResource(5, "Stone", 600.0f);
		}

		// Docks must lie within 4 of land and 30 apart. Towers must lie within 4 of water and 10
		// apart.
		Constraint docksLandConstraint = new TerrainMaxDistanceConstraint("docks", "Land", true, 4.0f);
		Constraint towersWaterConstraint = new TerrainMaxDistanceConstraint("towers near water", "Water", true, 4.0f);
		Constraint docksAvoidDocks = new TypeDistanceConstraint("docks avoid docks", UtilsCH_GetCivFactory_NAV01(2), 30.0f);
		Constraint towersAvoidTowers = new TypeDistanceConstraint("twers avoid twers", UtilsCH_GetGuardtower(2), 10.0f);
		
		ObjectDef docksPlayerTwo = new ObjectDef("DOCKS");
		docksPlayerTwo.AddItem(UtilsCH_GetCivFactory_NAV01(2), 1, 1.0f);
		docksPlayerTwo.SetMinDistance(40);
		docksPlayerTwo.SetMaxDistance(80);
		docksPlayerTwo.AddConstraint(docksLandConstraint);
		docksPlayerTwo.AddConstraint(docksAvoidDocks);
		docksPlayerTwo.SetForceFullRotation(true);
		// Two dock placements per corner island, each 40 to 80 from its point, mirrored between
		// players 2 and 5.
		docksPlayerTwo.PlaceAtLoc(2, 0.895f, 0.895f, 1);
		docksPlayerTwo.PlaceAtLoc(2, 0.876f, 0.876f, 1);
		docksPlayerTwo.PlaceAtLoc(5, 0.105f, 0.105f, 1);
		docksPlayerTwo.PlaceAtLoc(5, 0.123f, 0.123f, 1);
		
		ObjectDef towersPlayerTwo = new ObjectDef("TOWERS");
		towersPlayerTwo.AddItem(UtilsCH_GetGuardtower(2), 1, 2.0f);
		towersPlayerTwo.SetMinDistance(10);
		towersPlayerTwo.SetMaxDistance(15);
		towersPlayerTwo.AddConstraint(towersWaterConstraint);
		towersPlayerTwo.AddConstraint(towersAvoidTowers);
		
		// Reads each placed dock's position and puts two towers 10 to 15 from it. A dock right of
		// the map's midline (X fraction above 0.5) is near player 2's corner, so its towers go to
		// player 2; otherwise they go to player 5.
		for(int dockIndex = 0; dockIndex < docksPlayerTwo.GetNumberUnitsPlaced(); dockIndex++) {
			float posX = 0.0f;
			float posZ = 0.0f;
			GetUnitPosition(docksPlayerTwo.GetUnitPlaced(dockIndex), out posX, out posZ);
			towersPlayerTwo.PlaceAtLoc((XMetersToFraction(posX) > 0.5f) ? 2 : 5, XMetersToFraction(posX), ZMetersToFraction(posZ), 2);
		}
		
		// AI naval waypoints, placed in mirrored pairs for the two corner players.
		ObjectDef navalPatrolOne = new ObjectDef("Naval Patrol 1");
		navalPatrolOne.AddItem("AINavalPoint1", 1, 0.0f);
		navalPatrolOne.PlaceAtLoc(2, 0.732f, 0.935f, 1);
		navalPatrolOne.PlaceAtLoc(5, 0.285f, 0.058f, 1);

		ObjectDef navalPatrolTwo = new ObjectDef("Naval Patrol 2");
		navalPatrolTwo.AddItem("AINavalPoint2", 1, 0.0f);
		navalPatrolTwo.PlaceAtLoc(2, 0.783f, 0.795f, 1);
		navalPatrolTwo.PlaceAtLoc(5, 0.226f, 0.183f, 1);

		ObjectDef navalPatrolThree = new ObjectDef("Naval Patrol 3");
		navalPatrolThree.AddItem("AINavalPoint3", 1, 0.0f);
		navalPatrolThree.PlaceAtLoc(2, 0.942f, 0.734f, 1);
		navalPatrolThree.PlaceAtLoc(5, 0.066f, 0.272f, 1);

		ObjectDef navalPatrolFour = new ObjectDef("Naval Patrol 4");
		navalPatrolFour.AddItem("AINavalPoint4", 1, 0.0f);
		navalPatrolFour.PlaceAtLoc(2, 0.783f, 0.795f, 1);
		navalPatrolFour.PlaceAtLoc(5, 0.226f, 0.183f, 1);

		SetStatusText("", 0.50f);
		for(int playerID = 1; playerID < cNumberPlayers; playerID++)
		{
			if(GetPlayerTeam(playerID) == 2) {
				continue;
			}
			if(playerID == 3 && playerThreeIsHuman == false) {
				continue;
			}
			placeNavalScenarioTreesOnIslands(playerID, 1);
		}
		
		SetStatusText("", 0.60f);
		
		List<Vector<float>> islandPositions = new List<Vector<float>>();
		Vector<float> mapBase = new Vector<float>() {X = 0.5f, Z = 0.5f };
		Vector<float> playerTwoStart = new Vector<float>() {X = PlayerLocXFraction(2), Z = PlayerLocZFraction(2) };
		Vector<float> playerFiveStart = new Vector<float>() {X = PlayerLocXFraction(5), Z = PlayerLocZFraction(5) };
		float mapCenterMinimumDistance = 0.275f;
		float islandDistance = 0.225f;
		Constraint avoidIslandCenter = new ClassDistanceConstraint("avoid island centers", this.cStorehouseClass, 25.0f);
		Constraint avoidGoldStone = new TypeDistanceConstraint("gold v stone island", "MineGold", 6.0f);
		List<Constraint> islandConstraints = new List<Constraint>() {mAvoidWater,mAvoidForest,avoidIslandCenter};
		List<Constraint> grovesConstraints = new List<Constraint>() {avoidIslandCenter, mAvoidForest };
		// Shared retry budget: a rejected candidate decrements i to retry the same slot and adds
		// to found. found is not reset before the sandbar loop, so both loops draw on one budget
		// of 1000 retries. Once it is spent, rejected slots are simply skipped.
		int found = 0;
		// Builds a prefix such as "A01_" from the HumanAlliance variable, defaulting to 1.
		string civString = string.Format("A0{0}_", VariableGet("HumanAlliance", 1));
		for(int i = 0; i < 7; i++)
		{
			// Candidates stay at least 0.075 from every map edge.
			Vector<float> candidate = new Vector<float>() { X = RandFloat(0.075f, 0.925f), Z = RandFloat(0.075f, 0.925f) };
			
			// A candidate must be more than 0.275 from the center and from both AI starts, and
			// more than 0.225 from every accepted island. Example: (0.5, 0.85) is 0.35 from the
			// center and about 0.40 from (0.9, 0.9), so it passes if no island is nearby.
			if(VectorDistance(candidate, mapBase) > mapCenterMinimumDistance
				&& VectorDistance(candidate, playerTwoStart) > mapCenterMinimumDistance
				&& VectorDistance(candidate, playerFiveStart) > mapCenterMinimumDistance
				&& islandPositions.TrueForAll((Vector<float> v) => { return VectorDistance(candidate, v) > islandDistance; }))
			{
				Area islandAreas = createNavalScenarioIsland(null, "Island" + i, candidate.X, candidate.Z, AreaTilesToFraction(1500), AreaTilesToFraction(1700), civString, false);
				// A failed build skips the slot without a retry and without recording the
				// position, so islandPositions can hold fewer than 7 entries.
				if(islandAreas == null) {
					continue;
				}
				// The forest is a child of the island area and is kept 25 away from the grove
				// grouping by avoidIslandCenter.
				Area forestAreas = islandAreas.CreateChildArea("Island" + i + "forest");
				forestAreas.SetWarnFailure(false);
				forestAreas.SetSize(AreaTilesToFraction(80), AreaTilesToFraction(100));
              	forestAreas.SetForestType(forestType);
                forestAreas.SetForestDensity(0.25f);
                forestAreas.SetForestClumpiness(1.0f);
                forestAreas.SetForestUnderbrush(0.0f);
                forestAreas.SetBlobParams(0,0,0f,0f);
                forestAreas.SetCoherence(0.5f);
                forestAreas.SetSmoothDistance(5);
				forestAreas.AddToClass(mClassForest);
				forestAreas.AddConstraint(avoidIslandCenter);
				forestAreas.AddConstraint(mForestAvoidWater);
				forestAreas.Build();
				createSkirmishHuntables(grovesConstraints, "Island huntable" + i, dAttempts:1, dSheepGroups:5, dDeerGroups:8, dDeerTotal:AreaTilesToFraction(2800), sheeploc_X:candidate.X, sheeploc_Z:candidate.Z);
				
				// Only successfully built large islands are recorded. Their order here becomes the
				// index order sent to the AI.
				islandPositions.Add(candidate);
			}
			else if(found < 1000)
			{
				i--;
				found += 1;
			}
		}
		// Sandbars use looser distances and are checked only against large islands and the start
		// points. They are not added to islandPositions, so sandbars may lie close to each other.
		mapCenterMinimumDistance = 0.145f;
		islandDistance = 0.085f;
		for(int i = 0; i < 70; i++)
		{
			Vector<float> candidate = new Vector<float>() { X = RandFloat(0.075f, 0.925f), Z = RandFloat(0.075f, 0.925f) };
			
			if(VectorDistance(candidate, mapBase) > mapCenterMinimumDistance
				&& VectorDistance(candidate, playerTwoStart) > mapCenterMinimumDistance
				&& VectorDistance(candidate, playerFiveStart) > mapCenterMinimumDistance
				&& islandPositions.TrueForAll((Vector<float> v) => { return VectorDistance(candidate, v) > islandDistance; }))
			{
				// createNavalScenarioIsland always returns null for sandbars, so the result is not
				// kept.
				createNavalScenarioIsland(null, "Sandbar" + i, candidate.X, candidate.Z,  AreaTilesToFraction(150), AreaTilesToFraction(300), civString, true);
			}
			else if(found < 1000)
			{
				i--;
				found += 1;
			}
		}
		
		Grouping flair = new Grouping("Flair", "Share_Alliance/Alliance_IslandDefense_Sandbar03");
		flair.SetMinDistance(0);
		flair.SetMaxDistance(0);
		// Player 0 owns this grouping at the exact map center, since the min and max distances are
		// both 0.
		flair.PlaceAtLoc(0, 0.5f, 0.5f, 1);
		
		islandDistance = 0.175f;
		islandConstraints.Remove(avoidIslandCenter);
		islandConstraints.Remove(mAvoidWater);
		found = 0;
		// Two mines, or four when player 3 is human, are placed 0.05 to 0.15 from the center,
		// where the human island or islands sit.
		createGoldMine(goldConstraints, "GoldMine", (playerThreeIsHuman ? 4 : 2), 0.05f, 0.15f, 0.5f, 0.5f, mapMineSizes.eMaxMine);
		createStoneMine(stoneConstraints, "StoneMine", (playerThreeIsHuman ? 4 : 2), 0.05f, 0.15f, 0.5f, 0.5f, mapMineSizes.eMaxMine);

		SetStatusText("", 0.80f);

		// The count is column 9 of the chosen resource row times the number of non-Gaia players.
		// The callback aims each batch 0.25 from the center along the given direction: if xDir is
		// 1 and zDir is -1, the target is (0.75, 0.25).
		PlaceResourceInQuadrants(
			mapResourcesTable[settingMapResources,9] * cNumberNonGaiaPlayers, 
			delegate(float xDir, float zDir, int index, int count) 
			{
				createShoreFish(shoreFishConstraints, "shore fish "+index, count, 0.0f,0.25f,0.5f+xDir*0.25f, 0.5f+zDir*0.25f);
			});
		PlaceResourceInQuadrants(
			mapResourcesTable[settingMapResources,10] * cNumberNonGaiaPlayers, 
			delegate(float xDir, float zDir, int index, int count) 
			{
				createWaterFish(waterFishConstraints, "water fish "+index, count, 0.0f,0.25f,0.5f+xDir*0.25f, 0.5f+zDir*0.25f);
			});
		
		// Three utility boats and four naval units start near each AI corner. The unit types come
		// from player 2's civ for both players.
		ObjectDef ship = new ObjectDef("ship");
		ship.AddItem(UtilsCH_GetUtilityBoat(2), 3, 8f);
		ship.AddItem(UtilsCH_GetCivUnitBuiltBy_NAV01(2, 2, 2), 4, cFishVsFishDist);
		ship.PlaceAtLoc(2, 0.8f, 0.8f, 1);
		ship.PlaceAtLoc(5, 0.2f, 0.2f, 1);
		
		// Ten infantry, ten villagers and four houses are placed at each AI start location.
		ObjectDef startingInfantry = new ObjectDef("starting infantry");
		startingInfantry.AddItem(UtilsCH_GetCivUnitBuiltBy_INF01(2, 1, 1), 5, cCliffVsCliffDist);
		startingInfantry.AddItem(UtilsCH_GetCivUnitBuiltBy_INF01(2, 2, 2), 5, cCliffVsCliffDist);
		startingInfantry.AddItem(UtilsCH_GetVillager(2), 10, cCliffVsCliffDist);
		startingInfantry.AddItem(UtilsCH_GetHouse(2), 4, 30.0f);
		startingInfantry.PlaceAtLoc(2, PlayerLocXFraction(2), PlayerLocZFraction(2), 1);
		startingInfantry.PlaceAtLoc(5, PlayerLocXFraction(5), PlayerLocZFraction(5), 1);
		CreateTrigger("AI func");
		
		// i takes only the values 2 and 5, the two AI players.
		for(int i = 2; i <= 5; i += 3) {
			// Sends the island count, then each island center converted to meters and truncated to
			// int, then a shuffled attack order. setSmallIslandStartIndex receives the count of
			// large islands. The check interval is 120 for player 2 and 150 for player 5.
			TriggerEffect_AIFunc(i, "initializeArrays", islandPositions.Count);
			for(int j = 0; j < islandPositions.Count; j++) {
				TriggerEffect_AIFunc(i, "addXCoord", (int)XFractionToMeters(islandPositions[j].X));
				TriggerEffect_AIFunc(i, "addZCoord", (int)XFractionToMeters(islandPositions[j].Z));
			}
			List<int> randomAttackIndexList = GenerateRandomAttackIndexList(islandPositions.Count);
			for(int j = 0; j < randomAttackIndexList.Count; j++) {
				TriggerEffect_AIFunc(i, "addRandomIndex", randomAttackIndexList[j]);
			}
			TriggerEffect_AIFunc(i, "setPlayerToAttack", 4);
			TriggerEffect_AIFunc(i, "setSmallIslandStartIndex", islandPositions.Count);
			TriggerEffect_AIFunc(i, "setMaxVillageDistance", 250);
			TriggerEffect_AIFunc(i, "setAttackCheckInterval", 100 + (i * 10));
			TriggerEffect_AIFunc(i, "beginIslandAttacks", -1);
		}
		
		//Spyglass part
		CreateTrigger("spyglass");
		
		// Places one SpyglassRevealer for player 2 at each recorded large-island center.
		for(int i = 0; i < islandPositions.Count; i++) {
			string locString = GetTriggerLocationString(XFractionToMeters(islandPositions[i].X), ZFractionToMeters(islandPositions[i].Z));
			TriggerEffect_UnitCreate(2, "SpyglassRevealer", locString);
		}

		CreateTrigger("age up");
		SetTriggerRunImmediately(true);
		TriggerEffect_PlayerSetAge(1, 1);
		TriggerEffect_PlayerSetAge(2, 1);
		if(playerThreeIsHuman) { TriggerEffect_PlayerSetAge(3, 1); }
		TriggerEffect_PlayerSetAge(5, 1);
		// Each call creates and switches to its own pop-fixer trigger for that player.
		PopFixer(2);
		PopFixer(5);
		TriggerEffect_SetTechStatus(2, 996, 2); // tc capacity
		TriggerEffect_SetTechStatus(5, 996, 2); // tc capacity
        Info("Finished generating B02 BigIsland Map");
		SwitchToTrigger(CreateTrigger("Grove LOS Boost"));
		SetTriggerRunImmediately(true);
		// Raises the line of sight of player 4's sacred grove unit to 20. Player 4 owns the island
		// groves placed in createNavalScenarioIsland.
		TriggerEffect_ModifyProtounit(4, "Ce_Bldg_SacredGrove", ModifyProtoUnitFields.LOS, 20.0f);		
	}
	
	//hard limits for AI unit spamming
	void PopFixer (int PlayerID) {
		// The trigger is created and made current first, so the effects that follow land in it.
		// Each one adds 60 to the town center's pop cap and applies -50 to the PopulationCount
		// field of every unit UtilsCH_GetHighPopCostUnits returns.
		SwitchToTrigger(CreateTrigger("UNIT_POP_FIXER_P"+PlayerID));
		TriggerEffect_ModifyProtounit(PlayerID, UtilsCH_GetTownCenter(PlayerID), ModifyProtoUnitFields.PopCapAddition, 60.0f);
		string[] units = UtilsCH_GetHighPopCostUnits(PlayerID);

		foreach (string unitName in units) {
			TriggerEffect_ModifyProtounit(PlayerID, unitName, ModifyProtoUnitFields.PopulationCount, -50.0f);
		}

	}
	
	/// <summary>
	/// Raised land (base height 3) in mClassIsland, so it counts for island-avoidance constraints.
	/// Passing a negative x or z leaves the location unset. Each built area is appended to
	/// navalPlayerIslands.
	/// </summary>
	void createNavalPlayerIslands(string islandName, float minFraction, float maxFraction, float coherence, float xLocFraction, float zLocFraction)
	{
		Area playerIslandArea = new Area(islandName);
		playerIslandArea.SetSize(minFraction, maxFraction);
		playerIslandArea.SetBaseHeight(3.0f);
		playerIslandArea.SetMix(baseMix);
		if(xLocFraction >= 0.0f && zLocFraction >= 0.0f) {
			playerIslandArea.SetLocation(xLocFraction, zLocFraction);
		}
		playerIslandArea.SetElevationType(ElevationType.ELEVATION_NONE);
		playerIslandArea.SetElevationNoiseParams(0.02f, 7, 0.65f, 8.0f, 1.0f);
		playerIslandArea.SetCoherence(coherence);
		playerIslandArea.SetSmoothDistance(10);
		playerIslandArea.AddToClass(mClassIsland);
		playerIslandArea.SetHeightBlend(3);
		playerIslandArea.Build();

		navalPlayerIslands.Add(playerIslandArea);
	}
	
	/// <summary>
	/// Makes five forest clumps of 175 to 225 tiles as child areas of the player's island. The
	/// child names add the id and the clump number, so player 1, clump 3 gives "Island Player
	/// Forest13". FindArea depends on the island name from createNavalPlayerIslands.
	/// </summary>
	void placeNavalScenarioTreesOnIslands(int playerID, int mines) {
		int forestClumps = 5;
		for(int f = 0; f < forestClumps; f++)
		{
			Area island = FindArea("Island Player" + playerID);
			Area forestArea = island.CreateChildArea("Island Player Forest" + playerID + f);
			forestArea.SetWarnFailure(false);
			forestArea.SetSize(AreaTilesToFraction(175), AreaTilesToFraction(225));
			forestArea.SetForestType(forestType);
			forestArea.SetForestDensity(0.25f);
			forestArea.SetForestClumpiness(0.5f);
			forestArea.SetForestUnderbrush(0.0f);
			forestArea.SetMinBlobs(0);
			forestArea.SetMaxBlobs(0);
			forestArea.SetMinBlobDistance(4.0f);
			forestArea.SetMaxBlobDistance(6.0f);
			forestArea.SetCoherence(0.25f);
			forestArea.SetSmoothDistance(5);
			forestArea.AddToClass(mClassForest);
			forestArea.AddConstraint(mMediumPlayerConstraint);
			forestArea.AddConstraint(mForestAvoidWater);
			forestArea.AddConstraint(mForestVsForest);
			forestArea.Build();
		}
	}
	
	Area createNavalScenarioIsland(List<Constraint> constraints, string islandName, float x, float z, float minFraction, float maxFraction, string alliancePrefix, bool sandbar)
	{
		Constraint avoidGoldStone = new TypeDistanceConstraint("gold v stone island"+islandName, "MineGold", 6.0f);	
		List<InfluencePoint> pointLocs = new List<InfluencePoint>();
		// Spread for the random influence points. Example: min 0.0036 and max 0.0041 give 0.0036 +
		// 0.0005 * 2.5 = 0.00485.
		float radius = (minFraction+(maxFraction-minFraction)*2.5f);
		// The center point plus four points jittered by up to radius in X and Z pull the area into
		// an irregular shape.
		pointLocs.Add(new InfluencePoint(x, z));
		pointLocs.Add(new InfluencePoint(x + RandFloat(-radius,radius), z + RandFloat(-radius,radius)));
		pointLocs.Add(new InfluencePoint(x + RandFloat(-radius,radius), z + RandFloat(-radius,radius)));
		pointLocs.Add(new InfluencePoint(x + RandFloat(-radius,radius), z + RandFloat(-radius,radius)));
		pointLocs.Add(new InfluencePoint(x + RandFloat(-radius,radius), z + RandFloat(-radius,radius)));
		
		Area landMass = new Area(islandName);
		landMass.SetWarnFailure(false);
		landMass.SetSize(minFraction, maxFraction);
		// Sandbars sit at height 0 with hill noise and coherence 0.25. Islands sit at 1.5 with
		// flat noise and coherence 0.65.
		landMass.SetBaseHeight((sandbar)?0.0f:(1.5f));
		landMass.SetMix(baseMix);
		
		
		//Influence Points for random shapes
		
		
		
		pointLocs.ForEach((InfluencePoint p) => { landMass.AddInfluencePoint(p.xFraction, p.zFraction); });
		//Elevation
		if(!sandbar)
		{
			landMass.SetElevationType(ElevationType.ELEVATION_NONE);
			landMass.SetElevationNoiseParams(0.02f, 7, 0.65f, 0.0f, 1.0f);
		}
		else
		{
			landMass.SetElevationType(ElevationType.ELEVATION_HILL);
			landMass.SetElevationNoiseParams(0.02f, 7, 0.65f, 2.0f, 1.0f);
		}
		landMass.SetCoherence((sandbar)?0.25f:0.65f);
		landMass.SetSmoothDistance(10);
		landMass.AddToClass(mClassIsland);
		landMass.SetHeightBlend(3);
		landMass.SetLocation(x, z);	//forcing center because sometimes x amount of tiles can't be packed tightly without an least one side touching the edge of the map
		
		if(constraints != null) {
			//Constraints
			foreach(Constraint constraint in constraints)
			{
				landMass.AddConstraint(constraint);
			}
		}
		// The single | evaluates both sides, so a sandbar is still built before null is returned.
		// A null result means either a failed build or a sandbar, and only real islands get a
		// grove.
		if(landMass.Build() == false | sandbar) {
			return null;
		}
		// One of the island defense groupings is chosen by RandInt(1,4). It belongs to player 4
		// and is added to cStorehouseClass, so forests and huntables avoid it.
		int rng = RandInt(1,4);
		string islandGroupingPath = string.Format("Shared_Alliance/Alliance_IslandDefense_Island0{0}", rng);
		Grouping groveGrouping = new Grouping(islandName, islandGroupingPath);
		groveGrouping.AddToClass(cStorehouseClass);
		// If the grouping places nothing, a grove, two druid units and an objective marker are
		// placed directly at the island center for player 4.
		if(groveGrouping.PlaceAtLoc(4, x, z, 1) == 0) {
			ObjectDef groveFailPlacement = new ObjectDef(islandName + "fake");
			groveFailPlacement.AddItem("ce_bldg_sacredgrove", 1, 0f);
			groveFailPlacement.AddItem("ce_spc_druid", 1, cCliffVsCliffDist);
			groveFailPlacement.AddItem("ce_spc_druidaugur", 1, cCliffVsCliffDist);
			groveFailPlacement.AddItem("Qst_ObjectiveMarkerHigh", 1, 5f);
			groveFailPlacement.PlaceAtLoc(4, x, z, 1);
		} 
		
		return landMass;
	}
}
