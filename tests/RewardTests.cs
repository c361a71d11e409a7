using UnityEngine;
using Xunit;
using static MenuTests;

/// <summary>
/// The reward page at the end of a mission, its unlocks, stars and records, and the final reward.
/// </summary>
public class RewardTests
{
	static string Positive(string strName)
	{
		return GameDriver.Text("RewardPositive/animation/" + strName);
	}

	static string UnlockText()
	{
		return GameDriver.Text("PopupUnlock/UnlockedAnim/animation/tfUnlocked");
	}

	/// <summary>
	/// Saved progress: stages up to iStage open, difficulties up to iOpen open (already announced),
	/// iStage and iDifficulty chosen last.
	/// </summary>
	static void Saved(int iStage, int iDifficulty = 0, int iOpen = 1)
	{
		PlayerPrefs.SetInt("lastStage", iStage);
		for (int i = 1; i <= iStage; i++)
			PlayerPrefs.SetInt("stagesUnlocked_" + i, 1);
		PlayerPrefs.SetInt("lastDifficulty", iDifficulty);
		PlayerPrefs.SetInt("UnlockedMedium", iOpen >= 1 ? 1 : 0);
		PlayerPrefs.SetInt("UnlockedHard", iOpen >= 2 ? 1 : 0);
		PlayerPrefs.SetInt("UnlockedNewDifficultyShown", 1);
	}

	/// <summary>
	/// Plays the saved stage and ends it with the boss down at once (no time saved); what the page
	/// reads is set just before, as minutes of play (kills, misses, alerts) would leave it.
	/// </summary>
	static void CompleteAtOnce(int iPoints, int iAccuracy = 100, float fStealth = 100f, int iAlerts = 0)
	{
		GameDriver.StartMission();
		GameDriver.Game.CurrentPoints = iPoints;
		Player.Accuracy = iAccuracy;
		Player.Stealth = fStealth;
		Player.NumAlerts = iAlerts;
		GameDriver.Game.BossKilled = true;
		GameDriver.Do("wait 0.1");
		Assert.Equal("RewardPage", UI.ActivePageName);
	}

	/// <summary>
	/// A mission won by play: score lines, the unlock popup over the page (space and clicks wait for
	/// it), the record and stars saved, then space to the next stage's briefing and flyover.
	/// </summary>
	[Fact]
	public void CompletedMissionScoresUnlocksAndContinues()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		// Each guard and then the boss take a killing hit, as shots would give (without their points).
		foreach (Enemy pGuard in GameDriver.Game.Enemies)
			pGuard.Damage(100);
		GameDriver.Do("wait 3.5");
		Assert.Equal(GameManager.GameStates.Playing, GameDriver.Game.GameState);
		GameDriver.Guard("Boss").Damage(100);
		GameDriver.Do("wait 0.1");

		Assert.Equal("RewardPage", UI.ActivePageName);
		Assert.False(Shown("RewardNegative"));
		Assert.Equal("0", Positive("tfStageScore"));
		Assert.Equal("+1000", GameDriver.Text("RewardPage/tfStealthScore"));
		Assert.Equal("100%", Positive("tfAccuracyPercent"));
		Assert.Equal("+2990", GameDriver.Text("RewardPage/tfTimeSavedScore"));
		Assert.Equal("+500", GameDriver.Text("RewardPage/tfBulletTimeScore"));
		Assert.Equal("+0", GameDriver.Text("RewardPage/tfDifficultyBonusScore"));
		Assert.Equal("5490", Positive("tfTotalScoreText"));
		Assert.Equal("CONTINUE", Positive("btContinue/tfLabel"));
		Assert.Equal("SUBMIT SCORE", Positive("btSubmit/tfLabel"));

		Assert.Equal("PopupUnlock", UI.FrontPopup.name);
		Assert.Equal("New area unlocked: Tijuana\nNew difficulty unlocked\n", UnlockText());
		GameDriver.Do("press Space", "click RewardPositive/animation/btContinue");
		Assert.Equal("RewardPage", UI.ActivePageName);
		GameDriver.Do("wait 2");
		Assert.Null(UI.FrontPopup);
		Assert.Equal(5490, PlayerData.scoreRecords[0]);
		Assert.Equal(new[] { 1, 1, 1 }, PlayerData.stageStars[0]);
		Assert.True(PlayerData.UnlockedMedium);

		GameDriver.Do("press Space");
		Assert.Equal("BriefingPage", UI.ActivePageName);
		Assert.StartsWith("Tijuana", GameDriver.Text("BriefingPage/tfBriefing"));
		GameDriver.Do("click BriefingPage/btContinue", "wait 1");
		Assert.Equal("villa_level", Application.loadedLevelName);
		Assert.Equal("PopupTutorial", UI.FrontPopup.name);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A failed mission: the reason, one star, no record or unlock; Submit sends the score once (also
	/// after a look at the help), Try again reloads the stage with one ambient loop.
	/// </summary>
	[Fact]
	public void FailedMissionSubmitHelpAndTryAgain()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		// Set at once: alerts drain stealth to nothing only after minutes of play.
		Player.Stealth = 0f;
		GameDriver.Do("wait 0.1");

		Assert.Equal("RewardPage", UI.ActivePageName);
		Assert.False(Shown("RewardPositive"));
		Assert.Equal("You have been discovered", GameDriver.Text("RewardNegative/animation/tfMissionFailedReason"));
		Assert.Equal("TRY AGAIN", GameDriver.Text("RewardNegative/animation/btContinue/tfLabel"));
		Assert.Equal("1500", GameDriver.Text("RewardNegative/animation/tfTotalScoreText"));
		Assert.Null(UI.FrontPopup);
		Assert.Equal(new[] { 1, 0, 0 }, PlayerData.stageStars[0]);
		Assert.Equal(0, PlayerData.scoreRecords[0]);
		Assert.False(PlayerData.UnlockedMedium || PlayerData.IsStageUnlocked(1));

		GameDriver.Do("click RewardNegative/animation/btSubmit");
		Assert.Equal(new[] { "call: saveHighscore(1500, 1, SAINT PETERSBURG)" }, BrowserPage.Calls);
		Assert.False(Shown("RewardNegative/animation/btSubmit"));
		GameDriver.Do("click RewardPage/NavBar/btHelp", "click HelpPage/btBack");
		Assert.Equal("RewardPage", UI.ActivePageName);
		Assert.False(Shown("RewardNegative/animation/btSubmit"));

		GameDriver.Do("click RewardNegative/animation/btContinue");
		Assert.Equal("LoadingPage", UI.ActivePageName);
		GameDriver.Do("wait 1");
		Assert.Equal("PopupTutorial", UI.FrontPopup.name);
		Assert.Equal(GameManager.GameStates.Slideshow, GameDriver.Game.GameState);
		GameDriver.Do("click PopupTutorial/btPlay");
		Assert.Single(Ambients());
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A stage opens the next one only above its threshold (2500, 3000, 3500 with the stealth,
	/// accuracy and focus bonuses of 2500 here); a record is kept only when beaten. Back to choose
	/// shows the stage just opened.
	/// </summary>
	[Theory]
	[InlineData(0, 0, false)]
	[InlineData(0, 50, true)]
	[InlineData(1, 500, false)]
	[InlineData(2, 1050, true)]
	public void StageUnlockThresholdsAndRecords(int iStage, int iPoints, bool bUnlock)
	{
		GameDriver.Start(() =>
		{
			Saved(iStage);
			PlayerPrefs.SetInt("scoreRecords_" + iStage, 2520);
		});
		CompleteAtOnce(iPoints);
		Assert.Equal(bUnlock, UI.IsPopupInStack("PopupUnlock"));
		if (bUnlock)
			Assert.Equal("New area unlocked: " + (iStage == 0 ? "Tijuana" : "Los Angeles") + "\n", UnlockText());

		GameDriver.Do("wait 2", "click RewardPage/btBackToChoose");
		Assert.Equal("ChoosePage", UI.ActivePageName);
		Assert.Equal("empty_scene", Application.loadedLevelName);
		Assert.True(Shown("StageSlot" + (iStage + (bUnlock ? 2 : 1))));
		Assert.False(Shown("StageSlot" + (iStage + (bUnlock ? 2 : 1)) + "/stage_lock"));

		GameDriver.Restart();
		Assert.Equal(bUnlock, PlayerData.IsStageUnlocked(iStage + 1));
		Assert.Equal(System.Math.Max(2520, 2500 + iPoints), PlayerData.scoreRecords[iStage]);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Medium opens Hard and the second weapon, Hard with 85% accuracy the fourth, 35 kills in all the
	/// third; the popup tells what opened and it is all there after a restart.
	/// </summary>
	[Theory]
	[InlineData(1, 100, 0, "New difficulty unlocked\nNew weapon unlocked", 1)]
	[InlineData(2, 85, 0, "New weapon unlocked", 3)]
	[InlineData(2, 82, 0, null, -1)]
	[InlineData(2, 82, 35, "New weapon unlocked", 2)]
	public void DifficultyAndWeaponUnlocks(int iDifficulty, int iAccuracy, int iKills, string strPopup, int iWeapon)
	{
		GameDriver.Start(() =>
		{
			Saved(1, iDifficulty, iDifficulty);
			PlayerPrefs.SetInt("lastStage", 0);
			PlayerPrefs.SetInt("TotalEnemiesKilled", iKills);
		});
		CompleteAtOnce(0, iAccuracy);
		Assert.Equal((GameManager.Difficulty)iDifficulty, GameDriver.Game.GameDifficulty);
		if (strPopup == null)
			Assert.Null(UI.FrontPopup);
		else
			Assert.Equal(strPopup, UnlockText());

		GameDriver.Restart();
		if (iDifficulty == 1)
			Assert.True(PlayerData.UnlockedHard);
		for (int i = 1; i < 4; i++)
			Assert.Equal(i == iWeapon, PlayerData.IsWeaponUnlocked(i));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// One star always, two with the boss, three also with accuracy and stealth above 80 and no
	/// alert; the stage slot shows them after Menu and Play. A worse replay keeps the stars saved.
	/// </summary>
	[Theory]
	[InlineData(100, 100f, 0, 3)]
	[InlineData(80, 100f, 0, 2)]
	[InlineData(100, 80f, 0, 2)]
	[InlineData(100, 100f, 1, 2)]
	[InlineData(80, 100f, 0, 3, 3)]
	public void StarRules(int iAccuracy, float fStealth, int iAlerts, int iStars, int iSaved = 0)
	{
		GameDriver.Start(() =>
		{
			Saved(0);
			for (int i = 0; i < iSaved; i++)
				PlayerPrefs.SetInt("stageStars_0_" + i, 1);
		});
		CompleteAtOnce(1000, iAccuracy, fStealth, iAlerts);
		GameDriver.Do("wait 2", "click RewardPage/NavBar/btMenu");
		Assert.Equal("StartPage", UI.ActivePageName);
		Assert.Equal("empty_scene", Application.loadedLevelName);

		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btStageLeft");
		Assert.True(Shown("StageSlot1/starsActive/star1"));
		Assert.Equal(iStars == 3, Shown("StageSlot1/starsActive/star2"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The last stage's first win leads to the final reward, whose Continue goes to the title
	/// screen; later wins go back to the stage choice.
	/// </summary>
	[Fact]
	public void FinalRewardOnceAfterTheLastStage()
	{
		GameDriver.Start(() => Saved(3));
		CompleteAtOnce(0);
		GameDriver.Do("press Space");
		Assert.Equal("RewardFinal", UI.ActivePageName);
		Assert.Equal("CONGRATULATIONS!", GameDriver.Text("RewardFinal/tfTitle"));
		GameDriver.Do("wait 0.5", "press Space");
		Assert.Equal("StartPage", UI.ActivePageName);
		Assert.Equal("empty_scene", Application.loadedLevelName);

		GameDriver.Restart();
		CompleteAtOnce(0);
		GameDriver.Do("click RewardPositive/animation/btContinue");
		Assert.Equal("ChoosePage", UI.ActivePageName);
		Assert.True(Shown("StageSlot4"));
		Assert.Empty(GameDriver.Errors());
	}
}
