using UnityEngine;
using Xunit;

/// <summary>
/// The menus as the player clicks through them: title screen, help, stage choice, briefing, loading,
/// pause and exit, and the progress they save.
/// </summary>
public class MenuTests
{
	internal static UIManager UI
	{
		get { return GameDriver.Game.uiManager; }
	}

	internal static bool Shown(string strPath)
	{
		return GameObject.Find(strPath) != null;
	}

	/// <summary>
	/// Title screen: translated buttons, the portal links, Play to the stage choice and Menu back.
	/// </summary>
	[Fact]
	public void TitleScreenLinksPlayAndMenu()
	{
		GameDriver.Start();
		Assert.Equal("StartPage", UI.ActivePageName);
		Assert.Equal("PLAY", GameDriver.Text("StartPage/btPlay/tfLabel"));
		Assert.Equal("MORE GAMES", GameDriver.Text("StartPage/btMoreGames/tfLabel"));

		GameDriver.Do("click StartPage/btMoreGames", "click StartPage/NavBar/btPortal");
		Assert.Equal(new[] { "eval: window.open('http://www.games-portal.example','_blank')", "call: onPortalLinkClick(moregames)",
			"eval: window.open('http://www.games-portal.example','_blank')", "call: onPortalLinkClick(logo)" }, BrowserPage.Calls);

		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal("ChoosePage", UI.ActivePageName);
		Assert.False(Shown("StartPage"));
		GameDriver.Do("click ChoosePage/NavBar/btMenu");
		Assert.Equal("StartPage", UI.ActivePageName);
		Assert.Equal("PLAY", GameDriver.Text("StartPage/btPlay/tfLabel"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Sound off and on from the title screen's nav bar; the choice is kept for the next session.
	/// </summary>
	[Fact]
	public void SoundToggleIsKeptAcrossSessions()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/NavBar/btSoundOn");
		Assert.False(GameAudioManager.Instance.AudioEnabled);
		Assert.False(Shown("StartPage/NavBar/btSoundOn"));

		GameDriver.Restart();
		Assert.False(GameAudioManager.Instance.AudioEnabled);
		Assert.False(Shown("StartPage/NavBar/btSoundOn"));
		GameDriver.Do("click StartPage/NavBar/btSoundOff");
		Assert.True(GameAudioManager.Instance.AudioEnabled);
		Assert.True(Shown("StartPage/NavBar/btSoundOn"));
		Assert.False(Shown("StartPage/NavBar/btSoundOff"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The sound manager's own calls: a faded sound finds no source in a full pool and is dropped, a
	/// faded sound that ends leaves its source to an unfaded one, and ToggleAudio takes the music
	/// along.
	/// </summary>
	[Fact]
	public void FadesAndToggleKeepToTheirSounds()
	{
		GameDriver.Start();
		GameAudioManager pAudio = GameAudioManager.Instance;
		for (int i = 0; i < pAudio.AUDIO_SOURCES; i++)
			pAudio.PlaySound("click", 1.0f, true);
		pAudio.PlaySoundWithFade("splash", 1.0f);
		GameDriver.Do("wait 0.1");
		Assert.Empty(GameDriver.Errors());

		pAudio.StopAllSources();
		pAudio.PlaySoundWithFade("splash", 1.0f);
		GameDriver.Do("wait 1");
		pAudio.PlaySound("click");
		AudioSource pClick = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "click");
		GameDriver.Do("wait 0.1");
		Assert.Equal(1.0f, pClick.volume);

		AudioSource pMusic = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "interface");
		pAudio.ToggleAudio();
		Assert.False(pAudio.MusicEnabled);
		Assert.True(pMusic.mute);
		pAudio.ToggleAudio();
		Assert.True(pAudio.MusicEnabled);
		Assert.False(pMusic.mute);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Help: three pages with arrows, always from page 1, and Back to the page it was opened from.
	/// </summary>
	[Fact]
	public void HelpPagesAndWayBack()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/NavBar/btHelp");
		Assert.Equal("HelpPage", UI.ActivePageName);
		Assert.Equal("Move the mouse to aim", GameDriver.Text("HelpPage1/tfHelpAim"));
		Assert.False(Shown("HelpPage/btArrowLeft"));

		GameDriver.Do("click HelpPage/btArrowRight");
		Assert.Equal("FOCUS", GameDriver.Text("HelpPage2/tfFocusBar"));
		GameDriver.Do("click HelpPage/btArrowRight");
		Assert.Equal("HARD", GameDriver.Text("HelpPage3/tfHard"));
		Assert.False(Shown("HelpPage1") || Shown("HelpPage2") || Shown("HelpPage/btArrowRight"));
		GameDriver.Do("click HelpPage/btArrowLeft");
		Assert.True(Shown("HelpPage2"));

		GameDriver.Do("click HelpPage/btBack");
		Assert.Equal("StartPage", UI.ActivePageName);

		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/NavBar/btHelp");
		Assert.True(Shown("HelpPage1"));
		Assert.False(Shown("HelpPage2"));
		GameDriver.Do("click HelpPage/btBack");
		Assert.Equal("ChoosePage", UI.ActivePageName);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Highscores: a modal popup over the title screen asking the portal for a stage's table; the
	/// nav bar's help closes it.
	/// </summary>
	[Fact]
	public void HighscoresPopupAsksThePortal()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/NavBar/btHighscores");
		Assert.Equal("PopupHighscores", UI.FrontPopup.name);
		Assert.Equal("Kyoto", GameDriver.Text("PopupHighscores/btStage3/tfLabel"));

		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal("StartPage", UI.ActivePageName);
		GameDriver.Do("click PopupHighscores/btStage4");
		Assert.Equal(new[] { "call: showHighscores(4, LOS ANGELES)" }, BrowserPage.Calls);
		GameDriver.Do("click PopupHighscores/btBack");
		Assert.Null(UI.FrontPopup);

		GameDriver.Do("click StartPage/NavBar/btHighscores", "click StartPage/NavBar/btHelp");
		Assert.Null(UI.FrontPopup);
		Assert.Equal("HelpPage", UI.ActivePageName);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Difficulty: locked ones are dimmed and ignore clicks; the info buttons open the info popup,
	/// which closes with its page.
	/// </summary>
	[Fact]
	public void DifficultyLocksAndInfoPopup()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal(0.2f, GameDriver.Find("ChoosePage/Button_2/tfLabel").GetComponent<UITextField>().AppliedColor.a);
		GameDriver.Do("click ChoosePage/Button_2");
		Assert.True(Shown("ChoosePage/Button_0/selected"));
		Assert.False(Shown("ChoosePage/Button_2/selected"));

		GameDriver.Do("click ChoosePage/btInfoHard", "click ChoosePage/btInfoMedium");
		Assert.Equal("PopupInfo", UI.FrontPopup.name);
		Assert.Equal("MEDIUM", GameDriver.Text("PopupInfo/tfTitle"));
		Assert.StartsWith("Less time, and the target gets away faster.\nDifficulty", GameDriver.Text("PopupInfo/tfDescription"));
		GameDriver.Do("click PopupInfo/btClose");
		Assert.Null(UI.FrontPopup);

		GameDriver.Do("click ChoosePage/btInfoEasy", "click ChoosePage/btPlay");
		Assert.Equal("BriefingPage", UI.ActivePageName);
		Assert.Null(UI.FrontPopup);
		Assert.Equal(GameManager.Difficulty.EASY, GameDriver.Game.GameDifficulty);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// A newly unlocked difficulty is selected on the first visit only; unlocked ones can be chosen,
	/// and the choice made with Play is kept for the next session.
	/// </summary>
	[Theory]
	[InlineData(false, false, 0)]
	[InlineData(true, false, 1)]
	[InlineData(true, true, 2)]
	public void UnlockedDifficultyIsSelectedOnce(bool bMedium, bool bHard, int iSelected)
	{
		GameDriver.Start(() =>
		{
			PlayerPrefs.SetInt("UnlockedMedium", bMedium ? 1 : 0);
			PlayerPrefs.SetInt("UnlockedHard", bHard ? 1 : 0);
		});
		GameDriver.Do("click StartPage/btPlay");
		Assert.True(Shown("ChoosePage/Button_" + iSelected + "/selected"));
		Assert.Equal(bMedium ? 1f : 0.2f, GameDriver.Find("ChoosePage/Button_1/tfLabel").GetComponent<UITextField>().AppliedColor.a);
		Assert.Equal(bHard ? 1f : 0.2f, GameDriver.Find("ChoosePage/Button_2/tfLabel").GetComponent<UITextField>().AppliedColor.a);

		GameDriver.Do("click ChoosePage/Button_1", "click ChoosePage/btPlay");
		int iChosen = bMedium ? 1 : 0;
		Assert.Equal((GameManager.Difficulty)iChosen, GameDriver.Game.GameDifficulty);

		GameDriver.Restart();
		GameDriver.Do("click StartPage/btPlay");
		Assert.True(Shown("ChoosePage/Button_" + iChosen + "/selected"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Weapon carousel: name, stat bars, lock with its text; a locked weapon disables Play (click and
	/// space) and is not kept as the current weapon.
	/// </summary>
	[Fact]
	public void WeaponCarouselLocksDisablePlay()
	{
		GameDriver.Start(() => PlayerPrefs.SetInt("TotalEnemiesKilled", 12));
		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal("Bolt-action sniper rifle", GameDriver.Text("ChoosePage/tfWeaponName"));
		Assert.True(Shown("StatBar1/statPoint6"));
		Assert.False(Shown("StatBar1/statPoint7"));
		Assert.False(Shown("ChoosePage/WeaponLock") || Shown("ChoosePage/btWeaponLeft") || Shown("ChoosePage/tfNewWeapon"));

		GameDriver.Do("click ChoosePage/btWeaponRight");
		Assert.Equal("Semi-automatic sniper rifle", GameDriver.Text("ChoosePage/tfWeaponName"));
		Assert.Equal("Finish a mission on Medium to unlock", GameDriver.Text("WeaponLock/tfUnlockText"));
		GameDriver.Do("click ChoosePage/btPlay", "press Space");
		Assert.Equal("ChoosePage", UI.ActivePageName);
		Assert.Equal(0, PlayerData.currentWeapon);

		GameDriver.Do("click ChoosePage/btWeaponRight");
		Assert.Equal("Kill 35 enemies to unlock \n ( 12/35 )", GameDriver.Text("WeaponLock/tfUnlockText"));
		Assert.True(Shown("StatBar4/statPoint9"));
		GameDriver.Do("click ChoosePage/btWeaponRight");
		Assert.False(Shown("ChoosePage/btWeaponRight"));
		Assert.True(Shown("StatBar1/statPoint9"));

		GameDriver.Do("click ChoosePage/btWeaponLeft", "click ChoosePage/btWeaponLeft", "click ChoosePage/btWeaponLeft");
		Assert.False(Shown("ChoosePage/WeaponLock"));
		Assert.Equal(0, PlayerData.currentWeapon);
		GameDriver.Do("click ChoosePage/btPlay");
		Assert.Equal("BriefingPage", UI.ActivePageName);
		Assert.Same(GameManager.Weapons["WEAPON1"], GameManager.CurrentWeapon);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// An unlocked weapon shows the "new" badge once and becomes the current weapon, kept for the
	/// next session.
	/// </summary>
	[Fact]
	public void UnlockedWeaponIsNewOnceAndKept()
	{
		GameDriver.Start(() => PlayerPrefs.SetInt("weaponsUnlocked_1", 1));
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btWeaponRight");
		Assert.False(Shown("ChoosePage/WeaponLock"));
		Assert.Equal("NEW!", GameDriver.Text("ChoosePage/tfNewWeapon"));

		GameDriver.Restart();
		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal("Semi-automatic sniper rifle", GameDriver.Text("ChoosePage/tfWeaponName"));
		Assert.False(Shown("ChoosePage/tfNewWeapon"));
		GameDriver.Do("click ChoosePage/btPlay");
		Assert.Same(GameManager.Weapons["WEAPON2"], GameManager.CurrentWeapon);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Stage carousel: stars and record of a played stage, "new" on an unplayed open one, lock and tip
	/// on a closed one (Play disabled); Play briefs the chosen stage, kept for the next session.
	/// </summary>
	[Fact]
	public void StageCarouselStarsRecordLockAndTips()
	{
		GameDriver.Start(() =>
		{
			PlayerPrefs.SetInt("stagesUnlocked_1", 1);
			PlayerPrefs.SetInt("stageStars_0_0", 1);
			PlayerPrefs.SetInt("stageStars_0_1", 1);
			PlayerPrefs.SetInt("scoreRecords_0", 4210);
		});
		GameDriver.Do("click StartPage/btPlay");
		Assert.Equal("Saint Petersburg", GameDriver.Text("StageSlot1/tfStageName"));
		Assert.Equal("4210", GameDriver.Text("StageSlot1/scoreObj/tfScoreText"));
		Assert.True(Shown("StageSlot1/starsActive/star1"));
		Assert.False(Shown("StageSlot1/starsActive/star2") || Shown("StageSlot1/new") || Shown("ChoosePage/btStageLeft"));

		GameDriver.Do("click ChoosePage/btStageRight");
		Assert.False(Shown("StageSlot1"));
		Assert.Equal("NEW!", GameDriver.Text("StageSlot2/new/tfNewText"));
		Assert.False(Shown("StageSlot2/scoreObj") || Shown("StageSlot2/stage_lock"));

		GameDriver.Do("click ChoosePage/btStageRight");
		Assert.True(Shown("StageSlot3/stage_lock"));
		Assert.Equal("Score more than 3000 in Tijuana to unlock", GameDriver.Text("StageSlot3/tfUnlockText"));
		Assert.False(Shown("StageSlot3/tfStageName") || Shown("StageSlot3/new"));
		GameDriver.Do("click ChoosePage/btPlay");
		Assert.Equal("ChoosePage", UI.ActivePageName);

		GameDriver.Do("click ChoosePage/btStageLeft", "click ChoosePage/btPlay");
		Assert.Equal("BriefingPage", UI.ActivePageName);
		Assert.StartsWith("Tijuana, a villa", GameDriver.Text("BriefingPage/tfBriefing"));
		Assert.True(Shown("BriefingPage/bossImg2"));
		Assert.False(Shown("BriefingPage/bossImg1"));
		Assert.Equal(1, GameManager.CurrentStage.StageIndex);

		GameDriver.Restart();
		GameDriver.Do("click StartPage/btPlay");
		Assert.True(Shown("StageSlot2"));
		Assert.False(Shown("StageSlot1"));
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Briefing: space continues to the loading page, which shows the controls while the stage loads
	/// and the flyover starts under the tutorial popup.
	/// </summary>
	[Fact]
	public void BriefingSpaceLoadsTheStage()
	{
		GameDriver.Start();
		GameDriver.Do("click StartPage/btPlay", "click ChoosePage/btPlay");
		Assert.Equal("MISSION BRIEFING", GameDriver.Text("BriefingPage/tfTitle"));
		GameDriver.Do("press Space");
		Assert.Equal("LoadingPage", UI.ActivePageName);
		Assert.Equal("R to reload", GameDriver.Text("LoadingPage/tfHelpReload"));
		Assert.Equal("russian_harbour", Application.loadedLevelName);

		GameDriver.Do("wait 1");
		Assert.Equal("PopupTutorial", UI.FrontPopup.name);
		Assert.Equal(GameManager.GameStates.Slideshow, GameDriver.Game.GameState);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// Exit from the pause popup asks, No returns to the pause popup, Yes leaves the level for the
	/// title screen; the stage played again has its sounds back from the pause's mute.
	/// </summary>
	[Fact]
	public void PauseAndExitPopups()
	{
		GameDriver.Start();
		GameDriver.StartMission();
		GameDriver.Do("press P", "click PopupPause/btExit");
		Assert.Equal("Quit the mission?", GameDriver.Text("PopupExit/tfQuit"));
		GameDriver.Do("click PopupPause/btResume");
		Assert.Equal("PopupExit", UI.FrontPopup.name);
		GameDriver.Do("click PopupExit/btCancel");
		Assert.Equal("PopupPause", UI.FrontPopup.name);

		GameDriver.Do("click PopupPause/btExit", "click PopupExit/btConfirm");
		Assert.Null(UI.FrontPopup);
		Assert.Equal("StartPage", UI.ActivePageName);
		Assert.Equal("empty_scene", Application.loadedLevelName);
		Assert.Equal(GameManager.GameStates.Menu, GameDriver.Game.GameState);
		Assert.False(TimeManager.Instance.MasterSource.IsPaused);

		GameDriver.StartMission();
		Assert.False(Assert.Single(Ambients()).mute);
		Assert.Empty(GameDriver.Errors());
	}

	/// <summary>
	/// The stage's ambient loops playing now.
	/// </summary>
	internal static AudioSource[] Ambients()
	{
		return System.Array.FindAll(GameDriver.Find("GameManagers").GetComponents<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == "ambient_stage1");
	}
}
