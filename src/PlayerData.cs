/*
 * Load fills the public static fields from PlayerPrefs, reading 0 for any key not yet written, and
 * Save writes the same keys back before flushing them. Between these calls the rest of the game
 * reads and changes the fields directly, so nothing reaches PlayerPrefs until Save runs. The
 * lookup methods take indexes from 0 to 3 and throw IndexOutOfRangeException outside that range.
 */
using UnityEngine;

/// <summary>
/// The player's saved progress, kept in PlayerPrefs with one key per value (arrays one key per
/// element, e.g. "stageStars_2_1"). Stage 0 and weapon 0 are always open (and never "new").
/// lastStageUnlocked is only the stage the last reward unlocked (-1: none) and is not saved.
/// </summary>
public static class PlayerData
{
	private const int NUM_STAGES = 4;
	private const int NUM_WEAPONS = 4;
	private const int NUM_STARS = 3;

	/// <summary>
	/// These starting values hold only until Load runs, which overwrites them.
	/// </summary>
	public static int[] stagesUnlocked = { 1, 0, 0, 0 };
	public static int[] weaponsUnlocked = { 1, 0, 0, 0 };
	/// <summary>
	/// Each stage has NUM_STARS slots, saved one key each, so stage 2 slot 1 is "stageStars_2_1".
	/// </summary>
	public static int[][] stageStars = { new int[NUM_STARS], new int[NUM_STARS], new int[NUM_STARS], new int[NUM_STARS] };
	public static int[] scoreRecords = new int[NUM_STAGES];

	public static int lastStage;
	public static int lastDifficulty;
	public static int currentWeapon;
	public static int lastStageUnlocked = -1;
	public static int TotalEnemiesKilled;

	public static bool UnlockedMedium;
	public static bool UnlockedHard;
	public static bool UnlockedNewDifficultyShown;
	public static bool FinalRewardDone;

	/// <summary>
	/// A value above 0 means the weapon's "new" badge has been shown; it is saved under
	/// "weaponsUnlockedShowed_i".
	/// </summary>
	private static int[] ms_aWeaponsUnlockedShowed = new int[NUM_WEAPONS];

	public static void Load()
	{
		for(int i = 0; i < NUM_STAGES; i++)
		{
			stagesUnlocked[i] = PlayerPrefs.GetInt("stagesUnlocked_" + i, 0);
			scoreRecords[i] = PlayerPrefs.GetInt("scoreRecords_" + i, 0);
			for(int j = 0; j < NUM_STARS; j++)
				stageStars[i][j] = PlayerPrefs.GetInt("stageStars_" + i + "_" + j, 0);
		}
		for(int i = 0; i < NUM_WEAPONS; i++)
		{
			weaponsUnlocked[i] = PlayerPrefs.GetInt("weaponsUnlocked_" + i, 0);
			ms_aWeaponsUnlockedShowed[i] = PlayerPrefs.GetInt("weaponsUnlockedShowed_" + i, 0);
		}
		// A fresh save has no keys, so every read above gives 0; these lines keep stage 0 and
		// weapon 0 playable and keep weapon 0 from ever showing the badge.
		stagesUnlocked[0] = 1;
		weaponsUnlocked[0] = 1;
		ms_aWeaponsUnlockedShowed[0] = 1;

		lastStage = PlayerPrefs.GetInt("lastStage", 0);
		lastDifficulty = PlayerPrefs.GetInt("lastDifficulty", 0);
		currentWeapon = PlayerPrefs.GetInt("currentWeapon", 0);
		lastStageUnlocked = -1;
		TotalEnemiesKilled = PlayerPrefs.GetInt("TotalEnemiesKilled", 0);

		// Flags are stored as ints, so any value above 0 reads as true.
		UnlockedMedium = (PlayerPrefs.GetInt("UnlockedMedium", 0) > 0);
		UnlockedHard = (PlayerPrefs.GetInt("UnlockedHard", 0) > 0);
		UnlockedNewDifficultyShown = (PlayerPrefs.GetInt("UnlockedNewDifficultyShown", 0) > 0);
		FinalRewardDone = (PlayerPrefs.GetInt("FinalRewardDone", 0) > 0);
	}

	public static void Save()
	{
		for(int i = 0; i < NUM_STAGES; i++)
		{
			PlayerPrefs.SetInt("stagesUnlocked_" + i, stagesUnlocked[i]);
			PlayerPrefs.SetInt("scoreRecords_" + i, scoreRecords[i]);
			for(int j = 0; j < NUM_STARS; j++)
				PlayerPrefs.SetInt("stageStars_" + i + "_" + j, stageStars[i][j]);
		}
		for(int i = 0; i < NUM_WEAPONS; i++)
		{
			PlayerPrefs.SetInt("weaponsUnlocked_" + i, weaponsUnlocked[i]);
			PlayerPrefs.SetInt("weaponsUnlockedShowed_" + i, ms_aWeaponsUnlockedShowed[i]);
		}

		PlayerPrefs.SetInt("lastStage", lastStage);
		PlayerPrefs.SetInt("lastDifficulty", lastDifficulty);
		PlayerPrefs.SetInt("currentWeapon", currentWeapon);
		PlayerPrefs.SetInt("TotalEnemiesKilled", TotalEnemiesKilled);

		PlayerPrefs.SetInt("UnlockedMedium", UnlockedMedium ? 1 : 0);
		PlayerPrefs.SetInt("UnlockedHard", UnlockedHard ? 1 : 0);
		PlayerPrefs.SetInt("UnlockedNewDifficultyShown", UnlockedNewDifficultyShown ? 1 : 0);
		PlayerPrefs.SetInt("FinalRewardDone", FinalRewardDone ? 1 : 0);

		// PlayerPrefs.Save writes the changed prefs to disk right away rather than waiting for the
		// application to quit.
		PlayerPrefs.Save();
	}

	public static bool IsStageUnlocked(int iStage)
	{
		// Any value above 0 counts as unlocked, not only 1.
		return stagesUnlocked[iStage] > 0;
	}

	public static bool IsWeaponUnlocked(int iWeapon)
	{
		return weaponsUnlocked[iWeapon] > 0;
	}

	/// <summary>
	/// True once the "new" badge of that weapon has been shown.
	/// </summary>
	public static bool IsWeaponUnlockedShowed(int iWeapon)
	{
		return ms_aWeaponsUnlockedShowed[iWeapon] > 0;
	}

	public static void SetWeaponUnlockedShowed(int iWeapon)
	{
		// This changes only memory; the flag is kept on disk after the next Save.
		ms_aWeaponsUnlockedShowed[iWeapon] = 1;
	}
}
