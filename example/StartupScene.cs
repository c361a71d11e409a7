/*
 * Builds the startup scene from code. Build first creates the managers object, then the UI root,
 * then every page and popup under that root through small helpers, then the fader. It then moves
 * the root to UI_POSITION and adds the ad banner. Each page or popup builder creates the object,
 * adds its script and fills that script's fields with children it creates right there, so every
 * reference points into the same hierarchy. All popups and every page but StartPage are
 * deactivated once built, which leaves StartPage as the only page active at start. Buttons route
 * clicks by a target object and a message name.
 */
using UnityEngine;

/// <summary>
/// The "startup" scene, which the Unity editor keeps as a scene file: the managers kept across loads,
/// the language selector and the UI root with every page, popup, nav bar and the fader, each with the
/// children, components and inspector values its script looks up. Art is left out: clips are blank.
/// </summary>
public static class StartupScene
{
	/// <summary>
	/// The UI root is parked high above the levels so its button colliders stay out of the game's raycasts.
	/// </summary>
	static readonly Vector3 UI_POSITION = new Vector3(0f, 10000f, 0f);

	/// <summary>
	/// The controls' texts, on the loading page, the help's first page and the pause and tutorial popups.
	/// </summary>
	static readonly string[] CONTROL_TEXTS = { "tfHelpAim", "tfHelpShoot", "tfHelpZoom", "tfHelpReload", "tfHelpSuperShot", "tfSpaceBar" };

	public static void Build()
	{
		// A root object with no parent, tagged so it can be found by TAG_GAME_MANAGERS.
		GameObject pManagers = Obj("GameManagers", null);
		pManagers.tag = ProjectSettings.TAG_GAME_MANAGERS;
		pManagers.AddComponent<TimeManager>();
		pManagers.AddComponent<RallentyManager>();
		// GameManager's uiManager and gameHUD fields are filled further down, once the UI root and
		// the HUD exist.
		GameManager pGame = pManagers.AddComponent<GameManager>();
		GameAudioManager pAudio = pManagers.AddComponent<GameAudioManager>();
		pAudio.SOUNDS_PATH = "Sounds";
		pAudio.AUDIO_SOURCES = 16;
		pManagers.AddComponent<NorronorAPIManager>();
		// The language selector sits as a child of the managers object, not as a scene root.
		Obj("LanguageSelector", pManagers).AddComponent<LocalizationUtils>();

		GameObject pUI = Obj("UI", null);
		// This UIManager is also the one Commands.Show reads the active page and the popup stack
		// from.
		pGame.uiManager = pUI.AddComponent<UIManager>();

		// Pages are parented in this order, and GetComponentsInChildren walks the hierarchy in
		// order, so listings of pages follow it.
		BuildStartPage(pUI);
		BuildChoosePage(pUI);
		BuildBriefingPage(pUI);
		BuildLoadingPage(pUI);
		BuildHelpPage(pUI);
		// The only page builder that returns its script, because GameManager keeps a direct
		// reference to the HUD.
		pGame.gameHUD = BuildGameHUD(pUI);
		BuildRewardPage(pUI);
		BuildRewardFinal(pUI);

		// Popups are built after all pages, so they follow the pages among the UI root's children.
		BuildPopupPause(pUI);
		BuildPopupExit(pUI);
		BuildPopupHighscores(pUI);
		BuildPopupInfo(pUI);
		BuildPopupTutorial(pUI);
		BuildPopupUnlock(pUI);
		BuildPopupReminder(pUI);

		// The fader is a child of the UI root beside the pages, so the move below takes it along.
		Fader pFader = Obj("Fader", pUI).AddComponent<Fader>();
		pFader.fadeGo = Obj("FadeSprite", pFader.gameObject);
		pFader.fadeGo.AddComponent<SpriteRenderer>();

		// Set last: every child was parented while the root sat at the origin, and each one keeps
		// its local offset, so the whole UI shifts together.
		pUI.transform.position = UI_POSITION;

		// The banner has its own root outside the UI, so it is not moved to UI_POSITION.
		AdBanner.Build();
	}

	// ---------------------------------------------------------------------------------------------
	// Helpers

	/// <summary>
	/// A new object under pParent.
	/// </summary>
	static GameObject Obj(string strName, GameObject pParent)
	{
		GameObject pObject = new GameObject(strName);
		// With a null parent the object stays a scene root.
		if(pParent != null)
			pObject.transform.parent = pParent.transform;
		return pObject;
	}

	static UITextField Text(string strName, GameObject pParent, string strText = "")
	{
		UITextField pText = Obj(strName, pParent).AddComponent<UITextField>();
		// The default text is empty, and Commands.Show skips empty texts, so a field appears there
		// only once a label or a script fills it.
		pText.text = strText;
		return pText;
	}

	/// <summary>
	/// A clickable button sending strMessage to pTarget; a non-null label adds a "tfLabel" text child.
	/// </summary>
	static UIButton Button(string strName, GameObject pParent, GameObject pTarget, string strMessage, string strLabel = null)
	{
		GameObject pObject = Obj(strName, pParent);
		pObject.AddComponent<BoxCollider>();
		UIButton pButton = pObject.AddComponent<UIButton>();
		// The click is routed by these two fields. In this file the target is the page, the nav
		// bar or the popup that owns the button.
		pButton.Target = pTarget;
		pButton.Message = strMessage;
		// An empty label still creates the tfLabel child, so scripts can fill it later. Show then
		// prints it under the button's name.
		if(strLabel != null)
			Text("tfLabel", pObject, strLabel);
		return pButton;
	}

	static Animation Anim(GameObject pObject, string strClip, float fLength = 1f)
	{
		Animation pAnim = pObject.AddComponent<Animation>();
		// The clip is added under its own name, so the clip name doubles as the lookup key. The
		// clip is blank and one second long unless a length is given.
		pAnim.AddClip(new AnimationClip(strClip, fLength), strClip);
		return pAnim;
	}

	static GameObject Page(GameObject pUI, string strName, string strEnter, string strExit = "")
	{
		GameObject pObject = Obj(strName, pUI);
		UIPage pPage = pObject.AddComponent<UIPage>();
		pPage.EnterMessage = strEnter;
		// Pages built without an exit message get an empty string, not null.
		pPage.ExitMessage = strExit;
		return pObject;
	}

	static GameObject Popup(GameObject pUI, string strName)
	{
		GameObject pObject = Obj(strName, pUI);
		pObject.AddComponent<UIPopup>();
		return pObject;
	}

	static NavBar Nav(GameObject pPage)
	{
		// Every bar is named "NavBar" and sits under its page. The buttons placed in it target the
		// bar itself.
		return Obj("NavBar", pPage).AddComponent<NavBar>();
	}

	/// <summary>
	/// The sound toggle pair: "btSoundOn" shows while audio is on (a click turns it off), "btSoundOff" the other way.
	/// </summary>
	static void SoundButtons(GameObject pParent, out UIButton pOn, out UIButton pOff)
	{
		// Both buttons are always created, and both target the same parent. Which one shows is
		// left to the script holding the pair.
		pOn = Button("btSoundOn", pParent, pParent, "OnSoundOnClick");
		pOff = Button("btSoundOff", pParent, pParent, "OnSoundOffClick");
	}

	static UITextField[] Texts(GameObject pParent, params string[] aNames)
	{
		// The array follows aNames' order, so callers index by position: CONTROL_TEXTS[5],
		// "tfSpaceBar", lands at index 5.
		UITextField[] aTexts = new UITextField[aNames.Length];
		for(int i = 0; i < aNames.Length; i++)
			aTexts[i] = Text(aNames[i], pParent);
		return aTexts;
	}

	// ---------------------------------------------------------------------------------------------
	// Pages

	static void BuildStartPage(GameObject pUI)
	{
		// StartPage has no exit message and is never deactivated, which makes it the page on
		// screen at start.
		GameObject pObject = Page(pUI, "StartPage", "OnEnterStartPage");
		StartPage pPage = pObject.AddComponent<StartPage>();
		Anim(Obj("animation", pObject), "StartPage@", 1.5f);
		// The "" labels give Play and More Games a tfLabel child for their captions.
		pPage.ButtonPlay = Button("btPlay", pObject, pObject, "OnPlayClick", "");
		pPage.ButtonMoreGames = Button("btMoreGames", pObject, pObject, "OnMoreGamesClick", "");
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");

		NavBar pNav = Nav(pObject);
		GameObject pBar = pNav.gameObject;
		// The nav bar's buttons target the bar, not the page, so their messages go to the NavBar
		// script.
		pNav.HighscoresButton = Button("btHighscores", pBar, pBar, "OnHighScoreClick");
		pNav.HelpButton = Button("btHelp", pBar, pBar, "OnHelpClickStartPage");
		SoundButtons(pBar, out pNav.SoundOnButton, out pNav.SoundOffButton);
		Button("btPortal", pBar, pBar, "OnNorronorClick");
	}

	static void BuildChoosePage(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "ChoosePage", "OnEnter", "OnExit");
		// ChoosePage is built with the generic "OnEnter"/"OnExit" names rather than page-specific
		// ones.
		ChoosePage pPage = pObject.AddComponent<ChoosePage>();
		Anim(Obj("animation", pObject), "ChoosePage@");

		pPage.DifficultyLabel = Text("tfDifficultyLabel", pObject);
		pPage.ChooseWeaponLabel = Text("tfChooseWeaponLabel", pObject);
		pPage.ChooseAreaLabel = Text("tfChooseAreaLabel", pObject);

		// Difficulty buttons carry their index in the name ("Button_1"); each has its label and highlight.
		UIButton[] aDifficulty = new UIButton[3];
		UITextField[] aDifficultyText = new UITextField[3];
		GameObject[] aGraphic = new GameObject[3];
		for(int i = 0; i < 3; i++)
		{
			aDifficulty[i] = Button("Button_" + i, pObject, pObject, "OnDifficultyPress");
			// The button is created without a label, so this is its only tfLabel child.
			aDifficultyText[i] = Text("tfLabel", aDifficulty[i].gameObject);
			aGraphic[i] = Obj("selected", aDifficulty[i].gameObject);
		}
		// Index 0, 1 and 2 map to Easy, Medium and Hard in every one of the three arrays.
		pPage.ButtonEasy = aDifficulty[0];
		pPage.ButtonMedium = aDifficulty[1];
		pPage.ButtonHard = aDifficulty[2];
		pPage.EasyText = aDifficultyText[0];
		pPage.MediumText = aDifficultyText[1];
		pPage.HardText = aDifficultyText[2];
		pPage.ButtonEasyGraphic = aGraphic[0];
		pPage.ButtonMediumGraphic = aGraphic[1];
		pPage.ButtonHardGraphic = aGraphic[2];
		// All three info buttons send the same message; the fields keep their objects, not the
		// UIButton.
		pPage.ButtonEasyInfo = Button("btInfoEasy", pObject, pObject, "OnInfoRelease").gameObject;
		pPage.ButtonMediumInfo = Button("btInfoMedium", pObject, pObject, "OnInfoRelease").gameObject;
		pPage.ButtonHardInfo = Button("btInfoHard", pObject, pObject, "OnInfoRelease").gameObject;

		// Weapons: the strip slides 1.5 per weapon; its x is kept off 0, which ChoosePage reads as "no slide".
		GameObject pSelection = Obj("WeaponSelection", pObject);
		pSelection.transform.localPosition = new Vector3(0.5f, -0.5f, -0.7508757f);
		pPage.WeaponSelection = pSelection;
		pPage.WeaponPreviews = new WeaponPreview[4];
		for(int i = 0; i < 4; i++)
		{
			GameObject pPreview = Obj("WeaponPreview" + (i + 1), pSelection);
			// Preview i sits at x = 1.5 * i: 0, 1.5, 3.0 and 4.5 for the four weapons.
			pPreview.transform.localPosition = new Vector3(1.5f * i, 0f, 0f);
			Obj("model", pPreview);
			pPage.WeaponPreviews[i] = pPreview.AddComponent<WeaponPreview>();
		}
		pPage.WeaponArrowLeft = Button("btWeaponLeft", pObject, pObject, "OnWeaponArrowLeft").gameObject;
		pPage.WeaponArrowRight = Button("btWeaponRight", pObject, pObject, "OnWeaponArrowRight").gameObject;
		pPage.WeaponText = Text("tfWeaponName", pObject);
		pPage.NewWeapText = Text("tfNewWeapon", pObject);
		pPage.WeaponLock = Obj("WeaponLock", pObject);
		// The unlock text is a child of WeaponLock, so deactivating the lock also hides its text.
		pPage.WeaponLockText = Text("tfUnlockText", pPage.WeaponLock);

		pPage.WpnDamageLabel = Text("tfDamageLabel", pObject);
		pPage.WpnStabilityLabel = Text("tfStabilityLabel", pObject);
		pPage.WpnSpeedLabel = Text("tfReloadLabel", pObject);
		pPage.WpnAmmoLabel = Text("tfAmmoLabel", pObject);
		// Four bars with ten point children each (see Stat).
		pPage.StatBar1 = Stat(pObject, "StatBar1");
		pPage.StatBar2 = Stat(pObject, "StatBar2");
		pPage.StatBar3 = Stat(pObject, "StatBar3");
		pPage.StatBar4 = Stat(pObject, "StatBar4");

		// Slots carry their number in the object name, StageSlot1 to StageSlot4.
		pPage.StageSlot1 = Slot(pObject, 1);
		pPage.StageSlot2 = Slot(pObject, 2);
		pPage.StageSlot3 = Slot(pObject, 3);
		pPage.StageSlot4 = Slot(pObject, 4);
		pPage.StageArrowLeft = Button("btStageLeft", pObject, pObject, "OnStageArrowLeft").gameObject;
		pPage.StageArrowRight = Button("btStageRight", pObject, pObject, "OnStageArrowRight").gameObject;

		pPage.ButtonPlay = Button("btPlay", pObject, pObject, "OnPlayClick", "");
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");
		MenuNav(pObject, "OnMenuClick", "OnHelpClickStartPage");
		// Deactivated after all its children and fields are set.
		pObject.SetActive(false);
	}

	static StatBar Stat(GameObject pPage, string strName)
	{
		GameObject pBar = Obj(strName, pPage);
		// The points statPoint0 to statPoint9 are created before StatBar is added, so they are
		// already children when the component is attached.
		for(int i = 0; i < 10; i++)
			Obj("statPoint" + i, pBar);
		return pBar.AddComponent<StatBar>();
	}

	/// <summary>
	/// A stage slot of the choose page: a button (its click is ChoosePage.OnStageClick) with the children StageSlot finds.
	/// </summary>
	static StageSlot Slot(GameObject pPage, int iNumber)
	{
		// All four slots send the same message to the page. "starsActive" holds star0 to star2,
		// with a separate "stars" object beside it.
		GameObject pSlot = Button("StageSlot" + iNumber, pPage, pPage, "OnStageClick").gameObject;
		GameObject pStars = Obj("starsActive", pSlot);
		for(int i = 0; i < 3; i++)
			Obj("star" + i, pStars);
		Obj("stars", pSlot);
		Text("tfUnlockText", pSlot);
		Text("tfScoreText", Obj("scoreObj", pSlot));
		Text("tfStageName", pSlot);
		Obj("selection", pSlot);
		Obj("stage_lock", pSlot);
		Text("tfNewText", Obj("new", pSlot));
		// Added last, after every child the slot needs is in place.
		return pSlot.AddComponent<StageSlot>();
	}

	/// <summary>
	/// A nav bar with a menu button and, when strHelp is given, a help button.
	/// </summary>
	static NavBar MenuNav(GameObject pPage, string strMenu, string strHelp)
	{
		NavBar pNav = Nav(pPage);
		GameObject pBar = pNav.gameObject;
		pNav.MenuButton = Button("btMenu", pBar, pBar, strMenu);
		// A null strHelp creates no help button and leaves HelpButton unset; the help page and the
		// final reward use this.
		if(strHelp != null)
			pNav.HelpButton = Button("btHelp", pBar, pBar, strHelp);
		return pNav;
	}

	static void BuildBriefingPage(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "BriefingPage", "OnEnterBriefingPage", "OnExitBriefingPage");
		BriefingPage pPage = pObject.AddComponent<BriefingPage>();
		Anim(Obj("animation", pObject), "BriefingPage@");
		pPage.titleTextField = Text("tfTitle", pObject);
		pPage.descrTextField = Text("tfBriefing", pObject);
		pPage.bossImg1 = Obj("bossImg1", pObject);
		pPage.bossImg2 = Obj("bossImg2", pObject);
		pPage.bossImg3 = Obj("bossImg3", pObject);
		pPage.bossImg4 = Obj("bossImg4", pObject);
		pPage.ButtonContinue = Button("btContinue", pObject, pObject, "OnContinueClick", "");
		// The continue button starts in the ACTIVE state instead of the default one.
		pPage.ButtonContinue.State = UIButton.StateType.ACTIVE;
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");
		MenuNav(pObject, "OnMenuClick", "OnHelpClickStartPage");
		pObject.SetActive(false);
	}

	static void BuildLoadingPage(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "LoadingPage", "OnEnterLoadingPage");
		LoadingPage pPage = pObject.AddComponent<LoadingPage>();
		// The six fields take CONTROL_TEXTS in its order; the pause and tutorial popups repeat the
		// same mapping.
		UITextField[] aTexts = Texts(pObject, CONTROL_TEXTS);
		pPage.TextField1 = aTexts[0];
		pPage.TextField2 = aTexts[1];
		pPage.TextField3 = aTexts[2];
		pPage.TextField4 = aTexts[3];
		pPage.TextField5 = aTexts[4];
		pPage.TextFieldSpaceBar = aTexts[5];
		// The loading number is a separate text outside the six control texts.
		pPage.LoadingTextNum = Text("tfLoadingNum", pObject);
		pObject.SetActive(false);
	}

	static void BuildHelpPage(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "HelpPage", "OnEnterHelpPage", "OnExitHelpPage");
		HelpPage pPage = pObject.AddComponent<HelpPage>();
		Anim(Obj("animation", pObject), "HelpPage@");

		// Page 1 the controls, page 2 stealth, bars and scoring, page 3 the difficulties.
		pPage.HelpPage1 = Obj("HelpPage1", pObject);
		pPage.HelpPage2 = Obj("HelpPage2", pObject);
		pPage.HelpPage3 = Obj("HelpPage3", pObject);
		// The field numbers do not follow the pages: page 2's last two texts go to TextField15 and
		// 16, and page 3's to TextField9 through 14.
		UITextField[] aPage1 = Texts(pPage.HelpPage1, CONTROL_TEXTS);
		UITextField[] aPage2 = Texts(pPage.HelpPage2, "tfHelpStealth", "tfFocusBar", "tfAlertBar", "tfHeadshotsHideBody", "tfCombo");
		UITextField[] aPage3 = Texts(pPage.HelpPage3, "tfEasy", "tfEasyInfo", "tfMedium", "tfMediumInfo", "tfHard", "tfHardInfo");
		pPage.TextField1 = aPage1[0];
		pPage.TextField2 = aPage1[1];
		pPage.TextField3 = aPage1[2];
		pPage.TextField4 = aPage1[3];
		pPage.TextField5 = aPage1[4];
		pPage.TextFieldSpaceBar = aPage1[5];
		pPage.TextField6 = aPage2[0];
		pPage.TextField7 = aPage2[1];
		pPage.TextField8 = aPage2[2];
		pPage.TextField15 = aPage2[3];
		pPage.TextField16 = aPage2[4];
		pPage.TextField9 = aPage3[0];
		pPage.TextField10 = aPage3[1];
		pPage.TextField11 = aPage3[2];
		pPage.TextField12 = aPage3[3];
		pPage.TextField13 = aPage3[4];
		pPage.TextField14 = aPage3[5];

		// The arrows' GameObjects are kept so the page can show or hide them.
		pPage.arrowLeft = Button("btArrowLeft", pObject, pObject, "OnHelpArrowLeft").gameObject;
		pPage.arrowRight = Button("btArrowRight", pObject, pObject, "OnHelpArrowRight").gameObject;
		pPage.ButtonBack = Button("btBack", pObject, pObject, "OnBackClick", "");
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");
		// No help button here, since this is the help page.
		MenuNav(pObject, "OnMenuClick", null);
		pObject.SetActive(false);
	}

	static GameHUD BuildGameHUD(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "GameHUD", "OnEnterGameHUDPage");
		GameHUD pHUD = pObject.AddComponent<GameHUD>();

		// GameHUD is built with no exit message; its texts are filled at run time.
		pHUD.ScoreLabel = Text("tfScoreLabel", pObject);
		pHUD.StageScoreText = Text("tfScore", pObject);
		pHUD.StageTimeLeftText = Text("tfTimeLeft", pObject);
		pHUD.StageEnemiesText = Text("tfEnemies", pObject);
		pHUD.NumAlertsText = Text("tfNumAlerts", pObject);
		pHUD.NumSuspiciousText = Text("tfNumSuspicious", pObject);
		pHUD.PauseGameText = Text("tfPressToPause", pObject);
		pHUD.ReloadText = Text("tfReload", pObject);
		pHUD.ReloadKeyIcon = Obj("ReloadKeyIcon", pObject);

		pHUD.AlertBoss = Obj("AlertBoss", pObject);
		pHUD.AlertBossTextField = Text("tfKillTheBoss", pHUD.AlertBoss);
		// Both alert bars, the total and the label share the AlertMeter parent; AlertEffect sits
		// outside it.
		GameObject pAlertMeter = Obj("AlertMeter", pObject);
		pHUD.AlertTotal = Obj("AlertTotal", pAlertMeter);
		pHUD.AlertBar = Obj("AlertBar", pAlertMeter);
		pHUD.AlertBar2 = Obj("AlertBar2", pAlertMeter);
		pHUD.AlertBarTextField = Text("tfAlertLabel", pAlertMeter);
		pHUD.AlertEffect = Obj("AlertEffect", pObject);

		GameObject pFocusMeter = Obj("FocusMeter", pObject);
		// The focus bar and its label sit under FocusMeter, while the bullet-time effect hangs
		// from the page itself.
		pHUD.BulletTimeBar = Obj("BulletTimeBar", pFocusMeter);
		pHUD.BulletBarTextField = Text("tfFocusLabel", pFocusMeter);
		pHUD.BulletTimeEffect = Obj("BulletTimeEffect", pObject);

		pHUD.Combo = Obj("Combo", pObject);
		pHUD.ComboBar = Obj("ComboBar", pHUD.Combo);
		pHUD.ComboBarTextField = Text("tfComboLabel", pHUD.Combo);
		// The four multiplier objects are children of Combo, so hiding Combo hides them all.
		pHUD.Combo_x2 = Obj("Combo_x2", pHUD.Combo);
		pHUD.Combo_x3 = Obj("Combo_x3", pHUD.Combo);
		pHUD.Combo_x4 = Obj("Combo_x4", pHUD.Combo);
		pHUD.Combo_x5 = Obj("Combo_x5", pHUD.Combo);

		// Flyers and the bonus/malus texts play their clip from an Animation on themselves.
		pHUD.HeadshotFlyer = Obj("HeadshotFlyer", pObject);
		Anim(pHUD.HeadshotFlyer, "Headshot@");
		pHUD.HeadshotLabel = Text("tfHeadshot", pHUD.HeadshotFlyer);
		pHUD.HiddenBodyFlyer = Obj("HiddenBodyFlyer", pObject);
		Anim(pHUD.HiddenBodyFlyer, "HiddenBody@");
		pHUD.HideBodyLabel = Text("tfHideBody", pHUD.HiddenBodyFlyer);
		pHUD.BonusText = Text("tfBonus", Obj("Bonus", pObject));
		// The Animation goes on the text's own object, which has a "Bonus" parent; Malus below is
		// laid out the same way.
		Anim(pHUD.BonusText.gameObject, "Bonus@");
		pHUD.MalusText = Text("tfMalus", Obj("Malus", pObject));
		Anim(pHUD.MalusText.gameObject, "Malus@");

		// Crosshairs show only in the scope view, one per clip type like the ammo containers.
		GameObject[] aCrosshairs = new GameObject[4];
		for(int i = 0; i < 4; i++)
		{
			aCrosshairs[i] = Obj("Crosshair" + (i + 1), pObject);
			// Crosshairs start inactive.
			aCrosshairs[i].SetActive(false);
		}
		pHUD.Crosshair1 = aCrosshairs[0];
		pHUD.Crosshair2 = aCrosshairs[1];
		pHUD.Crosshair3 = aCrosshairs[2];
		pHUD.Crosshair4 = aCrosshairs[3];

		// One ammo container per clip type ("Bullets" + AmmoClip) with a bullet icon per round (StatAmmo).
		int[] aClipBullets = { 5, 8, 20, 10 };
		for(int i = 0; i < 4; i++)
		{
			GameObject pContainer = Obj("Bullets" + (i + 1), pObject);
			// Containers Bullets1 to Bullets4 get 5, 8, 20 and 10 children; Bullets3, for example,
			// holds Bullet_0 through Bullet_19.
			for(int b = 0; b < aClipBullets[i]; b++)
				Obj("Bullet_" + b, pContainer);
		}

		NavBar pNav = Nav(pObject);
		GameObject pBar = pNav.gameObject;
		pNav.PauseButton = Button("btPause", pBar, pBar, "OnPauseClick");
		pNav.PlayButton = Button("btPlay", pBar, pBar, "OnPlayClick");
		// Play starts hidden, so only Pause shows in the bar until a script swaps them.
		pNav.PlayButton.gameObject.SetActive(false);
		SoundButtons(pBar, out pNav.SoundOnButton, out pNav.SoundOffButton);
		// Deactivated only after the nav bar and every child are built.
		pObject.SetActive(false);
		return pHUD;
	}

	/// <summary>
	/// One result layout ("RewardPositive" or "RewardNegative"): its "animation" holds the texts and buttons RewardPage finds.
	/// </summary>
	static GameObject RewardLayout(GameObject pPage, string strName, string strClip)
	{
		GameObject pLayout = Obj(strName, pPage);
		GameObject pAnim = Obj("animation", pLayout);
		Anim(pAnim, strClip, 1.5f);
		// The buttons target pPage, not the layout, so clicks from either layout reach the same
		// RewardPage handlers.
		Button("btSubmit", pAnim, pPage, "OnSubmitClick", "");
		// These texts are created but not assigned to any field here.
		Texts(pAnim, "tfStageName", "tfStageScoreLabel", "tfStageScore", "tfAccuracyLabel", "tfAccuracyScore", "tfAccuracyPercent", "tfTotalScoreLabel", "tfTotalScoreText");
		Button("btContinue", pAnim, pPage, "OnContinueClick", "");
		return pLayout;
	}

	static void BuildRewardPage(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "RewardPage", "OnEnterRewardPage");
		RewardPage pPage = pObject.AddComponent<RewardPage>();

		// Each layout's "animation" child, made by RewardLayout, is fetched again to hang the
		// extra objects of that layout under it.
		pPage.RewardNegative = RewardLayout(pObject, "RewardNegative", "RewardAnimationNegative");
		GameObject pNegative = pPage.RewardNegative.transform.FindChild("animation").gameObject;
		pPage.MissionFailedLabel = Text("tfMissionFailed", pNegative);
		pPage.MissionFailedResonLabel = Text("tfMissionFailedReason", pNegative);

		pPage.RewardPositive = RewardLayout(pObject, "RewardPositive", "RewardAnimation");
		GameObject pPositive = pPage.RewardPositive.transform.FindChild("animation").gameObject;
		// The score lines that the layouts do not hold are shared by both, so every part of the total shows.
		UITextField[] aTexts = Texts(pObject, "tfStealthLabel", "tfStealthPercent", "tfStealthScore",
			"tfTimeSavedLabel", "tfTimeSaved", "tfTimeSavedScore",
			"tfBulletTimeLabel", "tfBulletTimePercent", "tfBulletTimeScore",
			"tfDifficultyBonusLabel", "tfDifficultyBonusScore");
		// The indices follow the order of the names passed to Texts above.
		pPage.StealthLabel = aTexts[0];
		pPage.StealthPercentText = aTexts[1];
		pPage.StealthScoreText = aTexts[2];
		pPage.TimeSavedLabel = aTexts[3];
		pPage.TimeSavedText = aTexts[4];
		pPage.TimeSavedScoreText = aTexts[5];
		pPage.BulletTimeSavedLabel = aTexts[6];
		pPage.BulletTimeSavedPercent = aTexts[7];
		pPage.BulletTimeSavedScore = aTexts[8];
		pPage.DifficultyBonusLabel = aTexts[9];
		pPage.DifficultyBonusScore = aTexts[10];
		// Stars exist only under the positive layout.
		GameObject pStars = Obj("stars", pPositive);
		pPage.Star1 = Obj("star1", pStars);
		pPage.Star2 = Obj("star2", pStars);
		pPage.Star3 = Obj("star3", pStars);

		// Space continues through this one (RewardPage.Update); both layouts' buttons send the same click.
		pPage.btContinue = pPositive.transform.FindChild("btContinue").gameObject;
		// The back-to-choose button is a child of the page itself, outside both layouts.
		pPage.btContinueToBrief = Button("btBackToChoose", pObject, pObject, "OnBackToChooseClick", "").gameObject;
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");
		// MenuNav returns the bar, and the page keeps only its menu button's object.
		pPage.btMenu = MenuNav(pObject, "OnMenuRewardClick", "OnHelpClickRewardPage").MenuButton.gameObject;
		pObject.SetActive(false);
	}

	static void BuildRewardFinal(GameObject pUI)
	{
		GameObject pObject = Page(pUI, "RewardFinal", "OnEnterRewardFinalPage");
		FinalReward pPage = pObject.AddComponent<FinalReward>();
		Anim(Obj("animation", pObject), "RewardFinal@", 1.5f);
		pPage.tfTitle = Text("tfTitle", pObject);
		pPage.tfFeedback = Text("tfFeedback", pObject);
		pPage.ContinueButton = Button("btContinue", pObject, pObject, "OnContinueClick", "");
		// The "" label created a tfLabel child, and it is the only UITextField under the button,
		// so this finds it.
		pPage.ContinueButtonLabel = pPage.ContinueButton.GetComponentInChildren<UITextField>();
		Button("btNorronor", pObject, pObject, "OnNorronorButtonClick");
		pPage.btMenu = MenuNav(pObject, "OnMenuRewardClick", null).MenuButton.gameObject;
		pObject.SetActive(false);
	}

	// ---------------------------------------------------------------------------------------------
	// Popups

	static void BuildPopupPause(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupPause");
		PopupPause pPopup = pObject.AddComponent<PopupPause>();
		pPopup.GamePausedLabel = Text("tfGamePaused", pObject);
		UITextField[] aTexts = Texts(pObject, CONTROL_TEXTS);
		pPopup.TextField1 = aTexts[0];
		pPopup.TextField2 = aTexts[1];
		pPopup.TextField3 = aTexts[2];
		pPopup.TextField4 = aTexts[3];
		pPopup.TextField5 = aTexts[4];
		pPopup.TextFieldSpaceBar = aTexts[5];
		// The only text in this file created with content other than a button label.
		pPopup.TextFieldPause = Text("tfPauseKey", pObject, "P");
		// Fixed captions: unlike the "" labels, these show in Commands.Show at once.
		Button("btResume", pObject, pObject, "OnResumeClick", "RESUME");
		Button("btExit", pObject, pObject, "OnExitClick", "EXIT");
		SoundButtons(pObject, out pPopup.SoundOnButton, out pPopup.SoundOffButton);
		pObject.SetActive(false);
	}

	static void BuildPopupExit(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupExit");
		// The popup keeps the quit text's GameObject, not its UITextField; the reminder popup
		// below does the same.
		pObject.AddComponent<PopupExit>().TextField_Quit = Text("tfQuit", pObject).gameObject;
		Button("btConfirm", pObject, pObject, "OnConfirmButtonClick", "YES");
		Button("btCancel", pObject, pObject, "OnCancelButtonClick", "NO");
		pObject.SetActive(false);
	}

	static void BuildPopupHighscores(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupHighscores");
		PopupHighscores pPopup = pObject.AddComponent<PopupHighscores>();
		Anim(Obj("animation", pObject), "PopupHighscores@");
		pPopup.HighscoresLabel = Text("tfHighscores", pObject);
		UITextField[] aNames = new UITextField[4];
		for(int i = 0; i < 4; i++)
			aNames[i] = Button("btStage" + (i + 1), pObject, pObject, "OnStageSlotClick" + (i + 1), "").GetComponentInChildren<UITextField>();
		pPopup.StageName1 = aNames[0];
		pPopup.StageName2 = aNames[1];
		pPopup.StageName3 = aNames[2];
		pPopup.StageName4 = aNames[3];
		// BackText is the back button's label, not the button.
		pPopup.BackText = Button("btBack", pObject, pObject, "OnBackClick", "").GetComponentInChildren<UITextField>();
		pObject.SetActive(false);
	}

	static void BuildPopupInfo(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupInfo");
		PopupInfo pPopup = pObject.AddComponent<PopupInfo>();
		pPopup.title = Text("tfTitle", pObject);
		pPopup.descr = Text("tfDescription", pObject);
		// The close button's message name is the only one with a "Signal_" prefix.
		Button("btClose", pObject, pObject, "Signal_OnCloseButtonRelease", "CLOSE");
		pObject.SetActive(false);
	}

	static void BuildPopupTutorial(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupTutorial");
		PopupTutorial pPopup = pObject.AddComponent<PopupTutorial>();
		UITextField[] aTexts = Texts(pObject, CONTROL_TEXTS);
		pPopup.TextField1 = aTexts[0];
		pPopup.TextField2 = aTexts[1];
		pPopup.TextField3 = aTexts[2];
		pPopup.TextField4 = aTexts[3];
		pPopup.TextField5 = aTexts[4];
		pPopup.TextFieldSpaceBar = aTexts[5];
		// The tutorial's play button sends a different message from the pages' OnPlayClick.
		Button("btPlay", pObject, pObject, "OnPlayButtonClick", "PLAY");
		pObject.SetActive(false);
	}

	static void BuildPopupUnlock(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupUnlock");
		PopupUnlock pPopup = pObject.AddComponent<PopupUnlock>();
		// The unlock clip and its text sit two levels down: UnlockedAnim, then animation.
		GameObject pAnim = Obj("animation", Obj("UnlockedAnim", pObject));
		Anim(pAnim, "Unlocked@", 1.5f);
		pPopup.UnlockedText = Text("tfUnlocked", pAnim);
		pObject.SetActive(false);
	}

	static void BuildPopupReminder(GameObject pUI)
	{
		GameObject pObject = Popup(pUI, "PopupReminder");
		pObject.AddComponent<PopupReminder>().TextField_Remind = Text("tfRemind", pObject).gameObject;
		pObject.SetActive(false);
	}
}
