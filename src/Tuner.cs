/*
 * Holds static tuning values for scoring, combos, progression, stars and lives. BlocksDestroyed,
 * RarityMultiplier, ComboAddition and TalbeniaChargeValue each have 15 entries and a 0 at index 0,
 * so reading one index across them gives a matching set of values.
 */
using System;

public class Tuner {

	/// <summary>
	/// Values here are mutable statics, so runtime changes affect every reader.
	/// </summary>
	public static int GameTime = 60; 								//Seconds
	public static int BaseScore = 100;
	public static float ComboStreakMultiplier = 1.25f;
	public static float CubeRespawnTime = 6f;
	public static float ComboStreakActivationTimer = 2f;
	public static int MinimumMatchesInFullCube = 3;
	public static int PerfectClearBonus = 5000;

	// Blocks Destroyed
	public static int[] BlocksDestroyed 						= {0, 3, 5, 5, 7, 6, 7, 7, 7, 7, 8, 8, 5, 8, 9};

	// Rarity Multiplier
	public static int[] RarityMultiplier 						= {0, 1, 2, 2, 4, 3, 4, 4, 4, 4, 5, 5, 2, 5, 6};

	// Combo Addition
	public static int[] ComboAddition 							= {0, 0, 1, 1, 6, 1, 6, 2, 2, 6, 7, 7, 5, 3, 4};

	// Qoobs Charge
	public static int[] TalbeniaChargeValue 						= {0, 25, 60, 60, 80, 70, 70, 70, 70, 70, 90, 90, 60, 90, 100};

	// Experience System

	public static int[] XPRequiredPerLevel						= { 

		0,
		33, // 01 -> 02			33
		77, // 02 -> 03			110
		130, // 03 -> 04			240
		189, // 04 -> 05			429
		252, // 05 -> 06			681
		319, // 06 -> 07			1000
		390, // 07 -> 08			1390
		464, // 08 -> 09			1854
		540, // 09 -> 10			2394
		619, // 10 -> 11			3013
		699, // 11 -> 12			3712
		782, // 12 -> 13			4494
		866, // 13 -> 14			5360
		953, // 14 -> 15			6313
		1040, // 15 -> 16			7353
		1130, // 16 -> 17			8483
		1220, // 17 -> 18			9703
		1312, // 18 -> 19			11015
		1405, // 19 -> 20			12420
		1499, // 20 -> 21			13919
		1595, // 21 -> 22			15514
		1691, // 22 -> 23			17205
		1786, // 23 -> 24			18991
		1882, // 24 -> 25			20873
		1979, // 25 -> 26			22852
		2077, // 26 -> 27			24929
		2176, // 27 -> 28			27105
		2276, // 28 -> 29			29381
		2377, // 29 -> 30			31758
		2479, // 30 -> 31			34237
		2582, // 31 -> 32			36819
		2685, // 32 -> 33			39504
		2789, // 33 -> 34		    42293
		2894, // 34 -> 35			45187
		3000, // 35 -> 36			48187
		3107, // 36 -> 37			51294
		3215, // 37 -> 38			54509
		3324, // 38 -> 39			57833
		3434, // 39 -> 40			61267
		3545, // 40 -> 41			64812
		3657, // 41 -> 42			68469
		3770, // 42 -> 43			72239
		3884, // 43 -> 44			76123
		3999, // 44 -> 45			80122
		4115, // 45 -> 46			84237
		4232, // 46 -> 47			88469
		4350, // 47 -> 48			92819
		4469, // 48 -> 49			97288
		4589, // 49 -> 50			101877
	};

	/// <summary>
	/// Holds 50 entries, one per level from 0 to 49. Values rise by 1000 up to index 5, by 500 up
	/// to index 9, then by 100 per level.
	/// </summary>
	public static int[] AverageScorePerLevel					= {

		5000, // 00
		6000, // 01
		7000, // 02
		8000, // 03
		9000, // 04
		10000, // 05
		10500, // 06
		11000, // 07
		11500, // 08
		12000, // 09
		12100, // 10
		12200, // 11
		12300, // 12
		12400, // 13
		12500, // 14
		12600, // 15
		12700, // 16
		12800, // 17
		12900, // 18
		13000, // 19
		13100, // 20
		13200, // 21
		13300, // 22
		13400, // 23
		13500, // 24
		13600, // 25
		13700, // 26
		13800, // 27
		13900, // 28
		14000, // 29
		14100, // 30
		14200, // 31
		14300, // 32
		14400, // 33
		14500, // 34
		14600, // 35
		14700, // 36
		14800, // 37
		14900, // 38
		15000, // 39
		15100, // 40
		15200, // 41
		15300, // 42
		15400, // 43
		15500, // 44
		15600, // 45
		15700, // 46
		15800, // 47
		15900, // 48
		16000, // 49

	};

	/// <summary>
	/// This is 0.03.
	/// </summary>
	public static float MeanCostMultiplier						= 3f/100f;
	public static int MeanCostOfThreeBestQoobsPerLevel			= 1300;

	// Share Score Bonus
	public static float ShareScoreBonus 						= 5f;		//%

	// Beat Next Goal Bonus
	public static float BeatNextGoalBonus 						= 4f;		//%

	// Star Rating 
	public static int[] StarRatingTreshold						= {0, 6, 20, 120, 191};
	/// <summary>
	/// Pairs by index with StarRatingTreshold: both have 5 entries, and the thresholds ascend.
	/// </summary>
	public static int[] StarRatingBonus 						= {1, 2, 5, 8, 15};

	// Lives
	public static int TotalLives 								= 5;
	/// <summary>
	/// 1800 seconds is 30 minutes per life.
	/// </summary>
	public static int LifeWaitingTime 							= 1800;  	//seconds

	// Buffer Size
	public static int BufferLength								= 500;		//Qoobs to be pre-instantiated to avoid lag

	/// <summary>
	/// Explicit values from 0 to 7 keep integer casts to and from this enum stable if members are
	/// reordered.
	/// </summary>
	public enum ComboEvent
	{
		None						= 0,
		X2Gem						= 1,
		X3Gem						= 2,
		X4Gem						= 3,
		X10Gem						= 4,
		S3Gem						= 5,
		S5Gem						= 6,
		S7Gem						= 7
	}

}
