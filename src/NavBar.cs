/*
 * Handles the buttons of the shared navigation bar: most play the click sound, and several route
 * through GameManager's uiManager to pages or popups. The sound toggle keeps two buttons in step
 * with GameAudioManager.AudioEnabled, on Start and again each time the bar is re-enabled. The help
 * buttons store the current page in HelpPage.PrevPageName before switching, so the help page can
 * return there.
 */
using UnityEngine;

public class NavBar : MonoBehaviour {
    public UIButton PlayButton;
    public UIButton PauseButton;
    public UIButton MenuButton;
	public UIButton ExitButton;
	public UIButton HighscoresButton;
    public UIButton HelpButton;
    public UIButton SoundOffButton;
    public UIButton SoundOnButton;
	
	// Use this for initialization
	void Start () {
        // The off button shows while audio is disabled and the on button while it is enabled.
        if (SoundOffButton != null) {
            SoundOffButton.gameObject.SetActive(false);
            SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
            SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);
        }
	}

	/// <summary>
	/// Opens an external page in a new browser window through JavaScript in the hosting page, then
	/// notifies GameManager.
	/// </summary>
	void OnNorronorClick( UIButton pButton){
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
        GameManager.Instance.OnNorronorBtnClick();
	}

    void OnEnable() {

		if ( SoundOffButton != null ) {
			SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
			SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);
		}
    }
	
    void OnHelpClickRewardPage(UIButton pButton) {
        UIManager uiManager = GameManager.Instance.uiManager;

        HelpPage.PrevPageName = uiManager.ActivePageName;
        uiManager.GoToPage("HelpPage");
    }

    void OnHelpClickStartPage(UIButton pButton) {
        UIManager uiManager = GameManager.Instance.uiManager;

        if (uiManager.IsPopupInStack ("PopupHighscores")) {
            uiManager.PopPopup();
        }

        GameAudioManager.Instance.PlaySound("click");
        // Leaving early when already on HelpPage keeps PrevPageName from being overwritten with
        // HelpPage itself, which would make Back return to the same page.
        if (uiManager.ActivePageName.Equals("HelpPage"))
            return;

        HelpPage.PrevPageName = uiManager.ActivePageName;
        uiManager.GoToPage("HelpPage");
    }

    /// <summary>
    /// Clicking the off button turns audio on and swaps which button is shown; OnSoundOnClick does
    /// the reverse.
    /// </summary>
    void OnSoundOffClick(UIButton pButton) {
        SoundOffButton.gameObject.SetActive(false);
        SoundOnButton.gameObject.SetActive(true);
        GameAudioManager.Instance.EnableAudio();
    }

    void OnSoundOnClick(UIButton pButton) {
        SoundOnButton.gameObject.SetActive(false);
        SoundOffButton.gameObject.SetActive(true);
        GameAudioManager.Instance.DisableAudio();
    }
	
	void OnPauseClick (UIButton pButton) {
		GameAudioManager.Instance.PlaySound("click");
	}

	void OnPlayClick ( UIButton pButton ) {
		GameAudioManager.Instance.PlaySound("click");
	}

	void OnExitClick (UIButton pButton) {
		GameAudioManager.Instance.PlaySound("click");
	}

	void OnHighScoreClick ( UIButton pButton ){
		GameAudioManager.Instance.PlaySound("click");
		GameManager.Instance.uiManager.PushPopup("PopupHighscores", true );
	}
	
	void OnMenuClick (UIButton pButton) {
		GameAudioManager.Instance.PlaySound("click");
        // In the startup or empty_scene scenes only the UI page changes; in any other scene
        // GameManager.ReturnToStartPage handles the return.
        if (Application.loadedLevelName.Equals("startup") || Application.loadedLevelName.Equals("empty_scene")) {
			GameManager.Instance.uiManager.GoToPage("StartPage");
		} else {			
			GameManager.Instance.ReturnToStartPage();
		}
    }
	
	void OnPause () {
        if (PauseButton == null || PlayButton == null)
            return;
        
		PauseButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(true);
	}
	
	void OnResume () {
        if (PauseButton == null || PlayButton == null)
            return;

		PauseButton.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(false);
	}

    void OnMenuRewardClick(UIButton pButton) {
        GameManager.Instance.ReturnToStartPage();
    }
}
