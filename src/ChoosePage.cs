/*
 * Drives the pre-game selection screen where the player picks a difficulty, a stage and a weapon
 * before going to the briefing page. OnEnter runs OnStart on every entry, which restarts the page
 * animation and, on the first entry only, loads localized labels and restores the last choices
 * from PlayerData. Later entries only refresh the difficulty and stage state. The selection lives
 * in three index fields that the arrow and button handlers change, and OnPlayClick copies them
 * into GameManager and PlayerData. Play is enabled only while neither the chosen stage nor the
 * chosen weapon is locked; SelectStageByIndex and UpdateWeaponStats both recheck this through
 * UpdateButtonPlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChoosePage : MonoBehaviour
{
	public UITextField	DifficultyLabel;
	public UITextField	ChooseWeaponLabel;
	public UITextField	ChooseAreaLabel;
	public UITextField	WpnDamageLabel;
	public UITextField	WpnStabilityLabel;
	public UITextField	WpnSpeedLabel;
	public UITextField	WpnAmmoLabel;
	public UITextField	WeaponText;
	public UITextField	NewWeapText;
	public StatBar	StatBar1;
	public StatBar	StatBar2;
	public StatBar	StatBar3;
	public StatBar	StatBar4;
	public StageSlot	StageSlot1;
	public StageSlot	StageSlot2;
	public StageSlot	StageSlot3;
	public StageSlot	StageSlot4;
	public GameObject StageArrowRight, StageArrowLeft;
	public GameObject WeaponLock;
	public UITextField WeaponLockText;

	public UIButton		ButtonEasy, ButtonMedium, ButtonHard;
	public GameObject	ButtonEasyInfo, ButtonMediumInfo, ButtonHardInfo;
	public UIButton		ButtonPlay;
	public UITextField 	EasyText, MediumText, HardText;
	public GameObject	ButtonEasyGraphic,ButtonMediumGraphic,ButtonHardGraphic;
	public GameObject	WeaponSelection;
	public GameObject   WeaponArrowLeft;
	public GameObject   WeaponArrowRight;
	public WeaponPreview[]   WeaponPreviews;


	/// <summary>
	/// Localized unlock hints, one per stage, passed to each StageSlot together with the stage name
	/// at the same index.
	/// </summary>
	private string[] Tips;
	private string[] Stages;
	/// <summary>
	/// Stage index from 0 to 3. The stage arrows step it by one, and OnPlayClick matches it against
	/// StageData.StageIndex.
	/// </summary>
	private int m_iSelectedStage;
	/// <summary>
	/// Keys into GameManager.Weapons. The selected weapon index picks the key here and also forms
	/// the localization key {weaponN}, with N = index + 1.
	/// </summary>
	private string[] Weapons;
	private int m_iSelectedWeapon;
	private string[] Difficulties;
	/// <summary>
	/// Cast directly to GameManager.Difficulty on play. It is also compared against the number
	/// parsed from each difficulty button's name.
	/// </summary>
	private int m_iSelectedDifficulty;
	/// <summary>
	/// Set by the first OnStart, so localization, PlayerData restore and slot initialization run
	/// once per instance even though OnEnter calls OnStart on every entry.
	/// </summary>
	private bool IsInitialized=false;
	/// <summary>
	/// Target local position that the weapon strip eases toward in Update. Its x stays 0 until an
	/// arrow is pressed, and Update treats x == 0 as no target, so the strip rests where OnStart
	/// placed it.
	/// </summary>
	private Vector3 m_kWeaponSelectionNextPos = Vector3.zero;
	/// <summary>
	/// Spacing between difficulty buttons: the medium graphic's x scale plus 0.25.
	/// </summary>
	private static float HALF_WIDTH;

	/// <summary>
	/// True when PlayerData reports the selected stage as not unlocked. It is one of the two
	/// conditions that disable Play.
	/// </summary>
	private bool stageLocked = false;


	void Start()
	{
		
	}

	/// <summary>
	/// Stop, Rewind and Sample reset the pose before Play, so the animation restarts from its first
	/// frame on every entry instead of resuming part-way.
	/// </summary>
	private void OnStart()
	{
		if(anim == null)
		{
			// Both OnStart and OnExit fetch this reference lazily from a child named animation,
			// whichever of them runs first.
			anim = transform.FindChild("animation").GetComponent<Animation>();
		}
		anim.Stop();
		anim.Rewind();
		anim.Sample();
		anim.Play();

		if(IsInitialized)
						return;
		Debug.Log("Start of ChoosePage");
		IsInitialized = true;

        m_iSelectedWeapon = PlayerData.currentWeapon;
        Debug.Log("**************************** m_iSelectedWeapon " + m_iSelectedWeapon + " WeaponSelection--> " + WeaponSelection.transform.position);
        // Shifts the weapon strip 1.5 units left per weapon index so the saved weapon is in view;
        // for example, index 2 moves it by -3 on x. This runs once, and the position then persists
        // across later entries.
        WeaponSelection.transform.localPosition += Vector3.right * m_iSelectedWeapon * -1.5f;
        // Only y is copied. Leaving x at 0 keeps Update from moving the strip until an arrow sets
        // a real target.
        m_kWeaponSelectionNextPos.y = WeaponSelection.transform.localPosition.y;

		GameManager gm = GameManager.Instance;
		gm.Localization.TranslateText(this.ButtonPlay.GetComponentInChildren<UITextField>(),"{play}");
		gm.Localization.TranslateText(this.WpnDamageLabel, "{wpn_stat_damage}");
		gm.Localization.TranslateText(this.WpnStabilityLabel, "{wpn_stat_stability}");
		gm.Localization.TranslateText(this.WpnSpeedLabel, "{wpn_stat_reload_time}");
		gm.Localization.TranslateText(this.WpnAmmoLabel, "{wpn_stat_ammo}");
		gm.Localization.TranslateText(this.NewWeapText, "{new}");
		gm.Localization.TranslateText(this.DifficultyLabel, "{choose_difficulty}");
		gm.Localization.TranslateText(this.ChooseWeaponLabel, "{choose_weapon}");
		gm.Localization.TranslateText(this.ChooseAreaLabel, "{choose_area}");

		// Stages
		Stages = new string[4];
		Stages[0] = gm.localizationsManager.GetString("{stage1_name}");
		Stages[1] = gm.localizationsManager.GetString("{stage2_name}");
		Stages[2] = gm.localizationsManager.GetString("{stage3_name}");
		Stages[3] = gm.localizationsManager.GetString("{stage4_name}");
		Tips = new string[4];
		Tips[0] = gm.localizationsManager.GetString("{unlock_stage1}");
		Tips[1] = gm.localizationsManager.GetString("{unlock_stage2}");
		Tips[2] = gm.localizationsManager.GetString("{unlock_stage3}");
		Tips[3] = gm.localizationsManager.GetString("{unlock_stage4}");

		// Difficulties
		Difficulties = new string[3];
		Difficulties[0] = gm.localizationsManager.GetString("{easy}");
		Difficulties[1] = gm.localizationsManager.GetString("{medium}");
		Difficulties[2] = gm.localizationsManager.GetString("{hard}");
		EasyText.text = Difficulties[0];
		MediumText.text = Difficulties[1];
		HardText.text = Difficulties[2];

        // Restores the last played difficulty and stage before the buttons and slots are drawn
        // from them.
        m_iSelectedDifficulty  = PlayerData.lastDifficulty;
        m_iSelectedStage       = PlayerData.lastStage;
		UpdateDifficultyButtons();

		// Weapons
		Weapons = new string[4];
		Weapons[0] = "WEAPON1";
		Weapons[1] = "WEAPON2";
		Weapons[2] = "WEAPON3";
		Weapons[3] = "WEAPON4";

		StageSlot1.Initialize();
		StageSlot2.Initialize();
		StageSlot3.Initialize();
		StageSlot4.Initialize();

		// UpdateStageSlots needs Stages and Tips, which are filled above. UpdateStageSelection
		// then replaces m_iSelectedStage with a pending newly unlocked stage when there is one.
		UpdateStageSlots();
		UpdateStageSelection();

        Debug.Log("PlayerData.lastStage " + PlayerData.lastStage);

		// Draws the stat bars and the lock overlay for the restored weapon, then rechecks Play
		// with both lock states current.
		UpdateWeaponStats();
		WeaponText.text = gm.localizationsManager.GetString("{weapon" + (m_iSelectedWeapon+1) + "}");

		WeaponPreviews[0].IsSelected = (m_iSelectedWeapon == 0);
		WeaponPreviews[1].IsSelected = (m_iSelectedWeapon == 1);
		WeaponPreviews[2].IsSelected = (m_iSelectedWeapon == 2);
		WeaponPreviews[3].IsSelected = (m_iSelectedWeapon == 3);
		// Each arrow shows only when there is another weapon in its direction.
		WeaponArrowLeft.SetActive( m_iSelectedWeapon > 0);
		WeaponArrowRight.SetActive(m_iSelectedWeapon < Weapons.Length-1);

	}

	/// <summary>
	/// Opens an external page through the hosting web page via ExternalEval, then notifies
	/// GameManager.
	/// </summary>
	private void OnNorronorButtonClick( UIButton kButton )
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
		GameManager.Instance.OnNorronorBtnClick ();
	}

	/// <summary>
	/// SetHighestDifficulty runs before UpdateDifficultyButtons so that a newly unlocked difficulty
	/// is highlighted. The stage slots are rebuilt on every entry so the stars and unlocks read
	/// from PlayerData are current.
	/// </summary>
	private void OnEnter(UIPage pPage)
	{
		OnStart();
		SetHighestDifficulty();
		UpdateDifficultyButtons();
		UpdateStageSlots();
		UpdateStageSelection();
	}

	/// <summary>
	/// Resets the animation to its first frame without playing it and hides the difficulty
	/// highlights and the new-weapon label. The next entry starts blank until OnStart and
	/// UpdateDifficultyButtons redraw it.
	/// </summary>
	private void OnExit(UIPage pPage)
	{
		if(anim == null)
		{
			anim = transform.FindChild("animation").GetComponent<Animation>();
		}
		anim.Stop();
		anim.Rewind();
		anim.Sample();

		ButtonEasyGraphic.SetActive(false);
		ButtonMediumGraphic.SetActive(false);
		ButtonHardGraphic.SetActive(false);
		if(NewWeapText!=null)
			NewWeapText.gameObject.SetActive(false);

		anim.gameObject.transform.localPosition = new Vector3(-10f,6f,0);
	}

	/// <summary>
	/// A lastStageUnlocked other than -1 takes precedence over the last played stage, so a newly
	/// unlocked stage is shown first. A value of -1 means no unlocked stage is pending.
	/// </summary>
	private void UpdateStageSelection()
	{
		if ( PlayerData.lastStageUnlocked != -1 )
		{
			SelectStageByIndex(PlayerData.lastStageUnlocked);
		}
		else
			SelectStageByIndex(PlayerData.lastStage);

	}

	/// <summary>
	/// An index outside 0 to 3 matches no slot, so the visible slot stays as it was, while the
	/// arrows and lock state are still updated. The left arrow shows above 0 and the right arrow
	/// below 3; at index 3 only the left arrow remains.
	/// </summary>
	private void SelectStageByIndex(int iIndex)
	{
		m_iSelectedStage = iIndex;
		if(iIndex == 0)
			SelectStage(StageSlot1);
		else if(iIndex == 1)
			SelectStage(StageSlot2);
		else if(iIndex == 2)
			SelectStage(StageSlot3);
		else if(iIndex == 3)
			SelectStage(StageSlot4);
		
		StageArrowLeft.SetActive(iIndex>0);
		StageArrowRight.SetActive(iIndex<3);
		stageLocked = !PlayerData.IsStageUnlocked(iIndex);
		UpdateButtonPlay();
	}

	/// <summary>
	/// Play is disabled when the chosen stage is locked or when the weapon lock overlay is active.
	/// The overlay's active state is used here as the weapon's locked flag.
	/// </summary>
	private void UpdateButtonPlay()
	{
		if(stageLocked || WeaponLock.activeSelf)
		{
			ButtonPlay.State = UIButton.StateType.DISABLED;
		}
		else
		{
			ButtonPlay.State = UIButton.StateType.NORMAL;
		}

	}

	/// <summary>
	/// Space triggers Play only while the button is NORMAL, so the keyboard follows the same lock
	/// rules as the button.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			if(ButtonPlay.State == UIButton.StateType.NORMAL)
				OnPlayClick(ButtonPlay);
		}
		
		// No target has been set yet, so the strip stays where OnStart put it.
		if(m_kWeaponSelectionNextPos.x == 0)
			return;

		// Each frame the strip moves a fraction of the remaining distance (6 times the master time
		// source's delta), easing toward the target.
		WeaponSelection.transform.localPosition = Vector3.Lerp(WeaponSelection.transform.localPosition, m_kWeaponSelectionNextPos, TimeManager.Instance.MasterSource.DeltaTime * 6f);	
	}

	/// <summary>
	/// The difficulty index is cast to the enum, and the weapon index picks a key in Weapons. The
	/// stage is found by scanning GameManager.Stages for a matching StageIndex; if none matches,
	/// CurrentStage keeps its previous value. The choices are saved before the page switches to the
	/// briefing page.
	/// </summary>
	private void OnPlayClick(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		GameManager gm = GameManager.Instance;
		
		gm.GameDifficulty = (GameManager.Difficulty)m_iSelectedDifficulty;
		GameManager.CurrentWeapon = GameManager.Weapons[Weapons[m_iSelectedWeapon]];		
		foreach(KeyValuePair<string, StageData> data in GameManager.Stages)
		{
			if(data.Value.StageIndex==m_iSelectedStage)
			{
				GameManager.CurrentStage = data.Value;
			}
		}
		
		PlayerData.lastStage = m_iSelectedStage;
		PlayerData.lastDifficulty = m_iSelectedDifficulty;
		
		PlayerData.Save();
		
		GameManager.Instance.uiManager.GoToPage("BriefingPage");
	}

	/// <summary>
	/// The difficulty index comes from the button's name: the second underscore-separated part is
	/// parsed, so a name such as Btn_2 selects 2.
	/// </summary>
	private void OnDifficultyPress(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		string[] partes = pButton.name.Split(new char[]{'_'});
		m_iSelectedDifficulty = int.Parse(partes[1]);
		UpdateDifficultyButtons();
	}

	private void OnStageClick(UIButton pButton)
	{
	}
	
	/// <summary>
	/// Only the chosen slot stays active; the other three are hidden and unselected, so one stage
	/// card is visible at a time.
	/// </summary>
	private void SelectStage(StageSlot pSelectedSlot)
	{
		StageSlot1.gameObject.SetActive(pSelectedSlot == StageSlot1);
		StageSlot2.gameObject.SetActive(pSelectedSlot == StageSlot2);
		StageSlot3.gameObject.SetActive(pSelectedSlot == StageSlot3);
		StageSlot4.gameObject.SetActive(pSelectedSlot == StageSlot4);
		
		StageSlot1.SetSelected(pSelectedSlot == StageSlot1);
		StageSlot2.SetSelected(pSelectedSlot == StageSlot2);
		StageSlot3.SetSelected(pSelectedSlot == StageSlot3);
		StageSlot4.SetSelected(pSelectedSlot == StageSlot4);
	}

	/// <summary>
	/// Steps back one weapon and sets the strip target 1.5 units to the right of the current
	/// target, or of the current position if no target exists yet. For example, from x = -3 the
	/// target becomes -1.5. The clamp keeps the index within 0 to 3.
	/// </summary>
	private void OnWeaponArrowLeft(UIButton pButton)
	{
		if(m_iSelectedWeapon==0) return;
		GameAudioManager.Instance.PlaySound("click");
		m_iSelectedWeapon = Mathf.Clamp(m_iSelectedWeapon-1, 0, Weapons.Length-1);
		WeaponText.text = GameManager.Instance.localizationsManager.GetString("{weapon" + (m_iSelectedWeapon+1) + "}");
		float prevPos = m_kWeaponSelectionNextPos.x != 0 ? m_kWeaponSelectionNextPos.x : WeaponSelection.transform.localPosition.x;
		m_kWeaponSelectionNextPos = new Vector3(prevPos + 1.5f, m_kWeaponSelectionNextPos.y, -0.7508757f);
		
		UpdateWeaponStats();
		WeaponArrowLeft.SetActive(m_iSelectedWeapon>0);
		WeaponArrowRight.SetActive(m_iSelectedWeapon<Weapons.Length-1);
		WeaponPreviews[0].IsSelected = (m_iSelectedWeapon == 0);
		WeaponPreviews[1].IsSelected = (m_iSelectedWeapon == 1);
		WeaponPreviews[2].IsSelected = (m_iSelectedWeapon == 2);
		WeaponPreviews[3].IsSelected = (m_iSelectedWeapon == 3);

		// Only an unlocked weapon is stored as the current weapon, so browsing onto a locked one
		// leaves the saved choice unchanged.
		if ( PlayerData.IsWeaponUnlocked(m_iSelectedWeapon) )
		{
			PlayerData.currentWeapon = m_iSelectedWeapon;
			PlayerData.Save();
		}

	}
	
	/// <summary>
	/// Mirrors the left handler: the index rises by one and the target moves 1.5 units left, for
	/// example from -1.5 to -3.
	/// </summary>
	private void OnWeaponArrowRight(UIButton pButton)
	{
		if(m_iSelectedWeapon==Weapons.Length-1) return;
		GameAudioManager.Instance.PlaySound("click");
		m_iSelectedWeapon = Mathf.Clamp(m_iSelectedWeapon+1,0,Weapons.Length-1);
		WeaponText.text = GameManager.Instance.localizationsManager.GetString("{weapon" + (m_iSelectedWeapon+1) + "}");
		float prevPos = m_kWeaponSelectionNextPos.x != 0 ? m_kWeaponSelectionNextPos.x : WeaponSelection.transform.localPosition.x;
		m_kWeaponSelectionNextPos = new Vector3(prevPos - 1.5f, m_kWeaponSelectionNextPos.y, -0.7508757f);
		
		UpdateWeaponStats();		
		WeaponArrowLeft.SetActive(m_iSelectedWeapon>0);
		WeaponArrowRight.SetActive(m_iSelectedWeapon<Weapons.Length-1);
		WeaponPreviews[0].IsSelected = (m_iSelectedWeapon == 0);
		WeaponPreviews[1].IsSelected = (m_iSelectedWeapon == 1);
		WeaponPreviews[2].IsSelected = (m_iSelectedWeapon == 2);
		WeaponPreviews[3].IsSelected = (m_iSelectedWeapon == 3);

		if ( PlayerData.IsWeaponUnlocked(m_iSelectedWeapon) )
		{
			PlayerData.currentWeapon = m_iSelectedWeapon;
			PlayerData.Save();
		}
	}

	/// <summary>
	/// Steps the stage down by one and reselects it. SelectStageByIndex hides this arrow once index
	/// 0 is reached.
	/// </summary>
	private void OnStageArrowLeft(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		m_iSelectedStage--;
		SelectStageByIndex( m_iSelectedStage );
        Debug.Log("m_iSelectedStage " + m_iSelectedStage);
	}

	/// <summary>
	/// Steps the stage up by one. SelectStageByIndex hides this arrow at index 3.
	/// </summary>
	private void OnStageArrowRight(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		m_iSelectedStage++;
		SelectStageByIndex( m_iSelectedStage );
        Debug.Log("m_iSelectedStage " + m_iSelectedStage);
	}

	/// <summary>
	/// Picks the popup's title and text keys from the pressed button's object name before pushing
	/// PopupInfo. An unlisted name leaves the previous keys in place.
	/// </summary>
	private void OnInfoRelease(UIButton button)
	{
		Debug.Log("OnInfoRelease "+button.gameObject.name);
		GameAudioManager.Instance.PlaySound("click");
		switch(button.gameObject.name)
		{
			case "btInfoEasy":
				PopupInfo.tipsTitle = "{easy}";
				PopupInfo.tipsText = "{easy_info}";
				break;
			case "btInfoMedium":
				PopupInfo.tipsTitle = "{medium}";
				PopupInfo.tipsText = "{medium_info}";
				break;
			case "btInfoHard":
				PopupInfo.tipsTitle = "{hard}";
				PopupInfo.tipsText = "{hard_info}";
				break;
		}
		GameManager.Instance.uiManager.PushPopup("PopupInfo", false);
	}

	/// <summary>
	/// Each button's index is parsed from its name, the same way as in OnDifficultyPress, so the
	/// highlight follows the button names. Medium and hard are first reset to enabled and white,
	/// then dimmed and disabled if PlayerData has not unlocked them. Easy is not disabled here.
	/// </summary>
	private void UpdateDifficultyButtons()
	{
		string[] partes = ButtonEasy.name.Split(new char[]{'_'});
		int buttonIndex = int.Parse(partes[1]);
		ButtonEasyGraphic.SetActive(buttonIndex == m_iSelectedDifficulty);
		
		partes = ButtonMedium.name.Split(new char[]{'_'});
		buttonIndex = int.Parse(partes[1]);
		ButtonMediumGraphic.SetActive(buttonIndex == m_iSelectedDifficulty);
		
		partes = ButtonHard.name.Split(new char[]{'_'});
		buttonIndex = int.Parse(partes[1]);
		ButtonHardGraphic.SetActive(buttonIndex == m_iSelectedDifficulty);
		
		ButtonMedium.State = UIButton.StateType.NORMAL;
		ButtonHard.State = UIButton.StateType.NORMAL;
		MediumText.color = Color.white;
		HardText.color = Color.white;
		
		if(!PlayerData.UnlockedMedium)
		{
			MediumText.color = new Color(255,255,255,0.2f);
			ButtonMedium.State = UIButton.StateType.DISABLED;
		}
		if(!PlayerData.UnlockedHard)
		{
			HardText.color = new Color(255,255,255,0.2f);
			ButtonHard.State = UIButton.StateType.DISABLED;
		}
		MediumText.ApplyParameters();
		HardText.ApplyParameters();
	}

	/// <summary>
	/// Acts once: after the shown flag is set, later calls return at once. Hard is checked after
	/// medium, so when both are unlocked, hard wins.
	/// </summary>
	private void SetHighestDifficulty()
	{
		if(PlayerData.UnlockedNewDifficultyShown)
			return;
		PlayerData.UnlockedNewDifficultyShown = true;
		if(PlayerData.UnlockedMedium)
			m_iSelectedDifficulty = (int)GameManager.Difficulty.MEDIUM;
		if(PlayerData.UnlockedHard)
			m_iSelectedDifficulty = (int)GameManager.Difficulty.HARD;

	}

	/// <summary>
	/// Places hard and easy one HALF_WIDTH to the right and left of medium, at its height and
	/// depth. For example, an x scale of 1 gives a spacing of 1.25.
	/// </summary>
	private void AdjustDifficultyButtonsPos()
	{
		HALF_WIDTH = (ButtonMediumGraphic.transform.localScale.x +0.25f);
		ButtonHard.transform.position = new Vector3(ButtonMedium.transform.position.x+HALF_WIDTH, ButtonMedium.transform.position.y, ButtonMedium.transform.position.z);
		ButtonEasy.transform.position = new Vector3(ButtonMedium.transform.position.x-HALF_WIDTH, ButtonMedium.transform.position.y, ButtonMedium.transform.position.z);
	}

    /// <summary>
    /// Counts how many of the stage's first three star entries are above 0, giving 0 to 3; for
    /// example, entries {1, 0, 2} give 2.
    /// </summary>
    private int CalculateStars(int iIndex)
    {
        int numStars = 3;
        int obtainedStars = 0;

        for (int i = 0; i < numStars; i++)
        {
            if (PlayerData.stageStars[iIndex][i] > 0)
            {
                obtainedStars++;
            }
        }

        return obtainedStars;
    }
	
	/// <summary>
	/// The first stage gets true as the third argument and a fixed false as the fourth. Stages 2 to
	/// 4 pass, as the fourth argument, whether their stagesUnlocked entry is 0 or less. The last
	/// argument is the stage index.
	/// </summary>
	void UpdateStageSlots()
	{
        StageSlot1.Setup(Stages[0], CalculateStars(0), true, false, Tips[0], 0);
        StageSlot2.Setup(Stages[1], CalculateStars(1), false, (PlayerData.stagesUnlocked[1] <= 0), Tips[1], 1);
        StageSlot3.Setup(Stages[2], CalculateStars(2), false, (PlayerData.stagesUnlocked[2] <= 0), Tips[2], 2);
        StageSlot4.Setup(Stages[3], CalculateStars(3), false, (PlayerData.stagesUnlocked[3] <= 0), Tips[3], 3);
	}
	
	/// <summary>
	/// Fills the four stat bars from the weapon's data. It shows the lock overlay when the weapon's
	/// weaponsUnlocked entry is 0 or less, then rechecks Play.
	/// </summary>
	void UpdateWeaponStats()
	{
		WeaponData weaponData = GameManager.Weapons [Weapons[m_iSelectedWeapon]];
		StatBar1.Setup(weaponData.StatDamage);
		StatBar2.Setup(weaponData.StatStability);
		StatBar3.Setup(weaponData.StatReload);
		StatBar4.Setup(weaponData.StatAmmo);

        bool locked = (PlayerData.weaponsUnlocked[m_iSelectedWeapon] <= 0);
		// The first weapon gets no unlock text. The third weapon's text also gets kill progress
		// toward 35 appended, for example ( 12/35 ).
		if(m_iSelectedWeapon>0)
		{
			string text = LocalizationsManager.Instance.GetString("{unlock_weapon" + (m_iSelectedWeapon+1) + "}");
			if(m_iSelectedWeapon==2)
				text += " \n ( "+PlayerData.TotalEnemiesKilled+"/35 )";
			WeaponLockText.text = text;
		}
        WeaponLock.SetActive(locked);
		UpdateButtonPlay();
		NewWeapText.gameObject.SetActive(false);
		// The new label shows only the first time an unlocked weapon is viewed. The shown flag is
		// recorded and saved at once, so later views keep the label hidden.
		if( PlayerData.IsWeaponUnlocked(m_iSelectedWeapon) && !(PlayerData.IsWeaponUnlockedShowed(m_iSelectedWeapon)) )
		{
			PlayerData.SetWeaponUnlockedShowed(m_iSelectedWeapon);
			NewWeapText.gameObject.SetActive(true);
			PlayerData.Save();
		}
	}

	private Animation anim;
}
