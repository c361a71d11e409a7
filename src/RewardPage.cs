/*
 * End-of-stage results page. On entry it picks the failure or success layout from the game-over
 * type and computes the score breakdown and total. It then decides which stars were earned and
 * plays the layout animation. On success only, it applies stage, difficulty and weapon unlocks and
 * shows the unlock popup. Stars, last stage, difficulty and any new record then go into PlayerData
 * before one Save. The total is kept for a later submit, and the button handlers lead to a retry,
 * the next briefing, the final reward or the choose page.
 */
using UnityEngine;
using System.Collections.Generic;
using DALTETEC.Core;

public class RewardPage : MonoBehaviour {	
	/// <summary>
	/// A total must exceed these values, not just equal them. On stage index 0, a total of exactly
	/// 2500 leaves stage 2 locked, while 2501 unlocks it.
	/// </summary>
	private const int UNLOCK_STAGE_2_SCORE = 2500;
	private const int UNLOCK_STAGE_3_SCORE = 3000;
	private const int UNLOCK_STAGE_4_SCORE = 3500;

	/// <summary>
	/// Static, so it outlives this component. When false, the submit button is hidden on entry, and
	/// OnSubmitClick clears it after one submission.
	/// </summary>
	public static bool HasToSubmit = false;
	public UITextField ContinueButtonLabel;
	
	public UITextField MissionFailedLabel;
	public UITextField MissionFailedResonLabel;

	public UITextField StageNameLabel;

	public UITextField StageScoreLabel;
	public UITextField StageScoreText;
	
	public UITextField StealthLabel;
	public UITextField StealthPercentText;
	public UITextField StealthScoreText;
	
	public UITextField AccuracyLabel;
	public UITextField AccuracyPercentText;
	public UITextField AccuracyScoreText;
	
	public UITextField TimeSavedLabel;
	public UITextField TimeSavedText;
	public UITextField TimeSavedScoreText;

	public UITextField BulletTimeSavedLabel;
	public UITextField BulletTimeSavedPercent;
	public UITextField BulletTimeSavedScore;
	
	public UITextField DifficultyBonusLabel;
	public UITextField DifficultyBonusScore;

	public UITextField TotalScoreLabel;
	public UITextField TotalScoreText;

	public GameObject RewardNegative;
	public GameObject RewardPositive;

	/// <summary>
	/// Set on each entry to the btSubmit child of whichever layout is active.
	/// </summary>
	private GameObject btSubmit;

	private GameObject CurrentRewardPage;

	public GameObject Star1;
	public GameObject Star2;
	public GameObject Star3;
	
	/// <summary>
	/// Set on entry and written into PlayerData.stageStars. The Star objects are reset to hidden at
	/// the same time.
	/// </summary>
	private bool m_bShowStar1;
	private bool m_bShowStar2;
	private bool m_bShowStar3;

	private Animation anim;

	public GameObject btContinue;
	public GameObject btContinueToBrief;
	public GameObject btMenu;
	
	private string rewardAnimName;
	private bool highScoreSent;
	/// <summary>
	/// Total from the most recent entry, which OnSubmitClick sends.
	/// </summary>
	private int highScoreValue;
	
	/// <summary>
	/// True for the three failure types. It also makes OnContinueClick retry the stage instead of
	/// moving on.
	/// </summary>
	private bool isNegativeReward;
	
	
	/// <summary>
	/// Any GameOverType other than the three checked below counts as success, and the failure
	/// strings then stay empty.
	/// </summary>
	private void OnEnterRewardPage(UIPage pPage)
	{
		GameManager gm = GameManager.Instance;

		string strMissionFailedText = string.Empty;
		string strMissionFailedReason = string.Empty;
		isNegativeReward = false;

		if (gm.GameOverType == GameManager.GameOverTypes.OUT_OF_TIME)
		{
			strMissionFailedText = gm.localizationsManager.GetString("{mission_failed}");
			strMissionFailedReason = gm.localizationsManager.GetString("{out_of_time}");
			isNegativeReward = true;
		}
		else if(gm.GameOverType == GameManager.GameOverTypes.DISCOVERED)
		{
			strMissionFailedText = gm.localizationsManager.GetString("{mission_failed}");
			strMissionFailedReason = gm.localizationsManager.GetString("{discovered}");
			isNegativeReward = true;
		}
		else if(gm.GameOverType == GameManager.GameOverTypes.COMPLETED_NO_BOSS)
		{
			strMissionFailedText = gm.localizationsManager.GetString("{mission_failed}");
			strMissionFailedReason = gm.localizationsManager.GetString("{boss_escaped}");
			isNegativeReward = true;
		}

		// Only one layout is active. Both have an animation child with the same child names, so
		// the lookups below resolve inside the current layout.
		RewardNegative.SetActive(isNegativeReward);
		RewardPositive.SetActive(!isNegativeReward);

		if(isNegativeReward)
		{
			btSubmit = RewardNegative.transform.FindChild("animation/btSubmit").gameObject;
		}
		else
		{
			btSubmit = RewardPositive.transform.FindChild("animation/btSubmit").gameObject;
		}

		btSubmit.SetActive(HasToSubmit);

		gm.Localization.TranslateText(btSubmit.GetComponentInChildren<UITextField>(), "{submit_btn}");
		
		CurrentRewardPage = isNegativeReward ? RewardNegative : RewardPositive;
		rewardAnimName = isNegativeReward ? "RewardAnimationNegative" : "RewardAnimation";
		
		if(MissionFailedLabel != null)
		{
			MissionFailedLabel.text = strMissionFailedText;
			MissionFailedResonLabel.text = strMissionFailedReason;
		}
		
		// Only the stage name, stage score, accuracy and total fields and the continue label are
		// rebound per layout. The stealth, time, bullet-time and difficulty fields keep their
		// assigned references.
		Transform rewardObj = CurrentRewardPage.transform.FindChild("animation");
		
		StageNameLabel = rewardObj.FindChild("tfStageName").gameObject.GetComponent<UITextField>();
		
		StageScoreLabel = rewardObj.FindChild("tfStageScoreLabel").gameObject.GetComponent<UITextField>();
		StageScoreText = rewardObj.FindChild("tfStageScore").gameObject.GetComponent<UITextField>();
		
		AccuracyLabel = rewardObj.FindChild("tfAccuracyLabel").gameObject.GetComponent<UITextField>();
		AccuracyScoreText = rewardObj.FindChild("tfAccuracyScore").gameObject.GetComponent<UITextField>();
		AccuracyPercentText = rewardObj.FindChild("tfAccuracyPercent").gameObject.GetComponent<UITextField>();
		
		TotalScoreLabel = rewardObj.FindChild("tfTotalScoreLabel").gameObject.GetComponent<UITextField>();
		TotalScoreText = rewardObj.FindChild("tfTotalScoreText").gameObject.GetComponent<UITextField>();
		
		ContinueButtonLabel = rewardObj.FindChild("btContinue").gameObject.GetComponentInChildren<UITextField>();
		
		// Each bonus is truncated to int. Example: Stealth 92.5 gives 925, Accuracy 80 gives 800,
		// and BulletTimeValue 42.7 floors to 42 and gives 210. With 1000 current points, a saved
		// time that truncates to 3 (30) and a difficulty value of 1 (750), the total is 3715.
		int actualScore = 0;
		int stealthScore = (int)(Player.Stealth * 10f);
		int accuracyScore = (int)(Player.Accuracy * 10f);
		int timeSavedScore = ((int)gm.GetTimeSaved()) * 10;
		int actualBulletTimeSaved = Mathf.FloorToInt(gm.BulletTimeValue);
		int bulletTimeScore = actualBulletTimeSaved*5;
		int difficultyScore = (int)gm.GameDifficulty * 750;
		
		StageNameLabel.gameObject.SetActive(false);

		gm.Localization.TranslateText(ContinueButtonLabel, isNegativeReward ? "{try_again}" : "{continue}");
		gm.Localization.TranslateText(btContinueToBrief.GetComponentInChildren<UITextField>(), "{back_to_choose}");

		gm.Localization.TranslateText(StageScoreLabel, "{reward_current_score}");
		StageScoreText.text = string.Empty + gm.CurrentPoints;
		actualScore+=gm.CurrentPoints;
		
		gm.Localization.TranslateText(StealthLabel, "{reward_stealth}");
		// The stealth percent is truncated for display, but the accuracy percent below prints the
		// raw value.
		StealthPercentText.text = ((int)Player.Stealth) + "%";
		StealthScoreText.text = "+"+stealthScore.ToString();
		actualScore+=stealthScore;
		
		gm.Localization.TranslateText(AccuracyLabel, "{reward_accuracy}");
		AccuracyPercentText.text = Player.Accuracy + "%";
		AccuracyScoreText.text = "+"+accuracyScore.ToString();
		actualScore+=accuracyScore;
		
		gm.Localization.TranslateText(TimeSavedLabel, "{reward_timesaved}");
		TimeSavedText.text = StringUtils.MillisecondsToTime(gm.GetTimeSaved(), false);
		TimeSavedScoreText.text = "+"+timeSavedScore.ToString();
		actualScore+=timeSavedScore;

		gm.Localization.TranslateText(BulletTimeSavedLabel, "{reward_bullet_time_saved}");
		BulletTimeSavedPercent.text = actualBulletTimeSaved + "%";
		BulletTimeSavedScore.text = "+"+bulletTimeScore.ToString();
		actualScore += bulletTimeScore;

		gm.Localization.TranslateText(DifficultyBonusLabel, "{reward_difficulty_bonus}");
		DifficultyBonusScore.text = "+"+difficultyScore;
		actualScore+=difficultyScore;
		
		gm.Localization.TranslateText(TotalScoreLabel, "{reward_total_score}");
		TotalScoreText.text = string.Empty + actualScore;
		
		Star1.SetActive(false);
		Star2.SetActive(false);
		Star3.SetActive(false);
		
		// Star 1 is set for every result that reaches this page, failures included. Star 2 needs
		// the boss killed.
		m_bShowStar1 = true;
		m_bShowStar2 = false;
		m_bShowStar3 = false;
		if (gm.BossKilled)
		{
			m_bShowStar2 = true;
		}
		// Star 3 needs all four conditions: boss killed, accuracy and stealth strictly above 80
		// (80 itself fails), and zero alerts.
		if (gm.BossKilled && Player.Accuracy > 80 && Player.Stealth > 80 && Player.NumAlerts == 0)
		{
			m_bShowStar3 = true;
		}
		
		// Rewind and Sample put the animation at its first frame before Play, so entering the page
		// again restarts it. Setting anim also turns on the Space handling in Update.
		anim = rewardObj.GetComponent<Animation>();
		anim.Rewind();
		anim.Sample();
		
		anim.Play();
		
		// Reset on each entry. It gets the new stage index only when a stage unlock happens below.
		PlayerData.lastStageUnlocked = -1;
		string popupText = string.Empty;
		
		if(!isNegativeReward)
		{
			// Stage indexes 0 to 2 each unlock the next index once the total beats that stage's
			// threshold and the next stage is still locked. Index 3 unlocks no stage. Each unlock
			// pushes PopupUnlock and adds a line to its text.
			if(GameManager.CurrentStage.StageIndex == 0)
			{
				if(!PlayerData.IsStageUnlocked(GameManager.CurrentStage.StageIndex + 1) && actualScore > UNLOCK_STAGE_2_SCORE)
				{
					PlayerData.stagesUnlocked[GameManager.CurrentStage.StageIndex + 1] = 1;
					GameManager.Instance.uiManager.PushPopup("PopupUnlock", true);
					
					popupText += LocalizationsManager.Instance.GetString("{unlocked_stage2}");
					popupText += "\n";
					
					PlayerData.lastStageUnlocked = GameManager.CurrentStage.StageIndex + 1;
				}
			}
			else if(GameManager.CurrentStage.StageIndex == 1)
			{
				if(!PlayerData.IsStageUnlocked(GameManager.CurrentStage.StageIndex + 1) && actualScore > UNLOCK_STAGE_3_SCORE)
				{
					PlayerData.stagesUnlocked[GameManager.CurrentStage.StageIndex + 1] = 1;
					GameManager.Instance.uiManager.PushPopup("PopupUnlock", true);
					
					popupText += LocalizationsManager.Instance.GetString("{unlocked_stage3}");
					popupText += "\n";
					
					PlayerData.lastStageUnlocked = GameManager.CurrentStage.StageIndex + 1;
				}
			}
			else if(GameManager.CurrentStage.StageIndex == 2)
			{
				if(!PlayerData.IsStageUnlocked(GameManager.CurrentStage.StageIndex + 1) && actualScore > UNLOCK_STAGE_4_SCORE)
				{
					PlayerData.stagesUnlocked[GameManager.CurrentStage.StageIndex + 1] = 1;
					GameManager.Instance.uiManager.PushPopup("PopupUnlock", true);
					
					popupText += LocalizationsManager.Instance.GetString("{unlocked_stage4}");
					popupText += "\n";
					
					PlayerData.lastStageUnlocked = GameManager.CurrentStage.StageIndex + 1;
				}
			}
			
			bool showMediumOrHardDificultyPopup = false;
			// Finishing on easy unlocks medium, and finishing on medium unlocks hard, each only
			// once. UnlockedNewDifficultyShown is cleared whenever either is newly unlocked.
			if(!PlayerData.UnlockedMedium && gm.GameDifficulty == GameManager.Difficulty.EASY)
			{
				PlayerData.UnlockedNewDifficultyShown = false;
				PlayerData.UnlockedMedium = true;
				
				showMediumOrHardDificultyPopup = true;
			}
			
			// NEW HARD
			if(!PlayerData.UnlockedHard && gm.GameDifficulty == GameManager.Difficulty.MEDIUM)
			{
				PlayerData.UnlockedNewDifficultyShown = false;
				PlayerData.UnlockedHard = true;
				
				showMediumOrHardDificultyPopup = true;
			}
			
			if(showMediumOrHardDificultyPopup)
			{
				popupText += LocalizationsManager.Instance.GetString("{unlocked_difficulty}");
				popupText += "\n";
			}
			
			
			bool weaponUnlocked = false;
			
			// Weapon 1 unlocks on a medium finish. Weapon 2 unlocks once TotalEnemiesKilled
			// reaches 35. Weapon 3 unlocks on a hard finish with accuracy of at least 85. Unlike
			// the star test, these checks use >=.
			if(!PlayerData.IsWeaponUnlocked(1) && gm.GameDifficulty == GameManager.Difficulty.MEDIUM)
			{
				PlayerData.weaponsUnlocked[1] = 1;
				weaponUnlocked = true;
			}
			
			if(!PlayerData.IsWeaponUnlocked(2) && PlayerData.TotalEnemiesKilled >= 35)
			{
				PlayerData.weaponsUnlocked[2] = 1;
				weaponUnlocked = true;
			}
			
			if(!PlayerData.IsWeaponUnlocked(3) && Player.Accuracy >= 85 && gm.GameDifficulty == GameManager.Difficulty.HARD)
			{
				PlayerData.weaponsUnlocked[3] = 1;
				weaponUnlocked = true;
			}
			
			// Skips a second PopupUnlock when a stage unlock already pushed one. The weapon line
			// is added to the text either way.
			if(weaponUnlocked && ( !GameManager.Instance.uiManager.IsPopupInStack("PopupUnlock") ))
			{
				GameManager.Instance.uiManager.PushPopup("PopupUnlock", true); 
			}
			
			if(weaponUnlocked)
			{
				popupText += LocalizationsManager.Instance.GetString("{unlocked_weapon}");
			}

			// The collected text is only shown if the front popup has a PopupUnlock. A difficulty
			// unlock on its own pushes no popup.
			PopupUnlock kPopUnlockedText = null;
			if(GameManager.Instance.uiManager.FrontPopup != null)
			{
				kPopUnlockedText = GameManager.Instance.uiManager.FrontPopup.GetComponent<PopupUnlock>();
			}
			
			if(kPopUnlockedText != null)
			{
				kPopUnlockedText.UnlockedText.text = popupText; 
			}
		}
		
		// A star earned before stays when a worse replay misses it.
		if(m_bShowStar1) PlayerData.stageStars[GameManager.CurrentStage.StageIndex][0] = 1;
		if(m_bShowStar2) PlayerData.stageStars[GameManager.CurrentStage.StageIndex][1] = 1;
		if(m_bShowStar3) PlayerData.stageStars[GameManager.CurrentStage.StageIndex][2] = 1;
		PlayerData.lastStage = GameManager.CurrentStage.StageIndex;
		PlayerData.lastDifficulty = (int)gm.GameDifficulty;
		
		// A record only rises, and only on success, so a failed total never replaces it.
		if(!isNegativeReward && actualScore > PlayerData.scoreRecords[GameManager.CurrentStage.StageIndex])
		{
			PlayerData.scoreRecords[GameManager.CurrentStage.StageIndex] = actualScore;
		}
		
		// Saves once, after all the PlayerData changes above, on both success and failure.
		PlayerData.Save();

		// Set for failures too, so a submit from the failure layout sends the failed total.
		highScoreValue = actualScore;

	}

	/// <summary>
	/// Space acts as the continue button only after the page has been entered (anim is set).
	/// btContinue must also be visible and no PopupUnlock left in the stack.
	/// </summary>
	private void Update()
	{
		if(anim == null)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.Space))
		{
			if(btContinue.activeSelf && !GameManager.Instance.uiManager.IsPopupInStack("PopupUnlock"))
			{
				OnContinueClick(btContinue.GetComponent<UIButton>());
			}
		}

	}

	/// <summary>
	/// Shows the three navigation buttons. Until btContinue is active, the Space shortcut in Update
	/// does nothing.
	/// </summary>
	private void ShowContinueButtons () {
		btContinue.SetActive(true);
		btContinueToBrief.SetActive(true);
		btMenu.SetActive(true);
	}

	/// <summary>
	/// Clearing HasToSubmit and hiding the button first keeps the submit button hidden on later
	/// entries.
	/// </summary>
	void OnSubmitClick(UIButton button)
	{
		GameAudioManager.Instance.PlaySound("click");
		RewardPage.HasToSubmit = false;
		button.gameObject.SetActive(false);

		uint stageId = 0;
		string stageName = string.Empty;

		// Stage indexes 0 to 3 map to ids 1 to 4, each with a display name. Any other index leaves
		// id 0 and an empty name.
		switch(GameManager.CurrentStage.StageIndex)
		{
			case 0:
				stageId = 1;
				stageName = "SAINT PETERSBURG";
				break;
			case 1:
				stageId = 2;
				stageName = "TIJUANA";
            	break;
			case 2:
				stageId = 3;
				stageName = "KYOTO";
				break;
			case 3:
				stageId = 4;
				stageName = "LOS ANGELES";
				break;
		}

		// The API manager is looked up on the object tagged GameManagers at click time, so that
		// object and its component must exist.
		GameObject initializer = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager norronorApiMgr = initializer.GetComponent<NorronorAPIManager>();
		
		norronorApiMgr.SaveHighscore( highScoreValue, stageId, stageName );

	}
	
	void OnContinueClick(UIButton pButton) 
	{

		GameAudioManager.Instance.PlaySound("click");
		GameManager gm = GameManager.Instance;
		
		// A failed run retries: the loading page is shown and the same stage is loaded again.
		if(isNegativeReward)
		{
			gm.uiManager.GoToPage("LoadingPage");
			gm.LoadStage();
		}
		else if(GameManager.CurrentStage.StageIndex == 3 && !PlayerData.FinalRewardDone)
		{
			GameAudioManager.Instance.StopAllSources();
			GameAudioManager.Instance.StopMusic();
			GameAudioManager.Instance.PlaySound("final_jingle");
			gm.uiManager.GoToPage("RewardFinal");
		}
		else if(GameManager.CurrentStage.StageIndex == 3)
		{
			gm.ReturnToChoosePage();
		}
		else
		{
			// Searches all stages for the next index. If none matches, CurrentStage stays the
			// same, but lastStage still moves to the next index.
			int nextStageIndex = GameManager.CurrentStage.StageIndex + 1;
			foreach(KeyValuePair<string, StageData> kSD in GameManager.Stages)
			{
				if(kSD.Value.StageIndex == nextStageIndex)
				{
					GameManager.CurrentStage = kSD.Value;
				}
			}
			
			PlayerData.lastStage = nextStageIndex;
			
			GameAudioManager.Instance.StopAllSources();
			GameAudioManager.Instance.PlayMusic("interface", 1);
			
			GameManager.Instance.uiManager.GoToPage("BriefingPage");
		}

	}

	void OnBackToChooseClick(UIButton pButton) 
	{
		GameAudioManager.Instance.PlaySound("click");
		GameManager.Instance.ReturnToChoosePage();
	}
	
	/// <summary>
	/// Opens a new browser window through the host page's JavaScript, then notifies GameManager.
	/// </summary>
	void OnNorronorButtonClick(UIButton kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
		GameManager.Instance.OnNorronorBtnClick();
	}
}
