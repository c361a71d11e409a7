/*
 * Drives the in-game heads-up display: it localizes fixed labels, keeps the ammo row, crosshair,
 * countdown, combo bar and multiplier badge up to date, and plays the bonus, malus, headshot and
 * hidden-body flyers. Other code pushes state in through the public Update, Show and Hide methods.
 * Each entry to the HUD page resets the transient widgets and rebuilds the ammo row for the
 * current weapon. Both the ammo row and the crosshair are chosen by
 * GameManager.CurrentWeapon.AmmoClip, and bullet icons are counted against StatAmmo. The countdown
 * colour state lives in timeIsRed and timeWasRed, with defaultTimeColor captured once from the
 * label.
 */
using UnityEngine;

public class GameHUD : MonoBehaviour {

    public UITextField ScoreLabel;
    public UITextField HeadshotLabel;
    public UITextField HideBodyLabel;
	public GameObject AlertBoss;
    public UITextField AlertBossTextField;
    public GameObject AlertBar;
    public GameObject AlertBar2;
    public GameObject AlertTotal;
    public UITextField AlertBarTextField;
    public UITextField ComboBarTextField;
    public UITextField BulletBarTextField;
    public GameObject Crosshair1;
    public GameObject Crosshair2;
    public GameObject Crosshair3;
	public GameObject Crosshair4;
	public GameObject ReloadKeyIcon;
    public GameObject AlertEffect;
    public GameObject BulletTimeEffect;
    public GameObject BulletTimeBar;
    public GameObject HeadshotFlyer;
    public GameObject HiddenBodyFlyer;
    public UITextField NumAlertsText;
    public UITextField NumSuspiciousText;
    public UITextField StageTimeLeftText;
    public UITextField StageEnemiesText;
    public UITextField StageScoreText;
    public UITextField ReloadText;
    public UITextField BonusText;
    public UITextField MalusText;
    public UITextField PauseGameText;
    public GameObject Combo;
    public GameObject ComboBar;
    public GameObject Combo_x2;
    public GameObject Combo_x3;
    public GameObject Combo_x4;
    public GameObject Combo_x5;
    private GameObject m_pBulletsContainer1 ;
    private GameObject m_pBulletsContainer2 ;
    private GameObject m_pBulletsContainer3 ;
	private GameObject m_pBulletsContainer4 ;
    /// <summary>
    /// Guards the one-time capture of the label's designer colour, done by whichever of Start or
    /// OnEnterGameHUDPage runs first.
    /// </summary>
    private bool defaultTimeColorInitialized = false;
    private Color defaultTimeColor;
    /// <summary>
    /// timeIsRed tracks whether the countdown is red now, so colour changes are applied only on
    /// transitions; timeWasRed is true only after the text last went from red back to the default.
    /// </summary>
    private bool timeIsRed = false;
    private bool timeWasRed = false;
    private bool timeRedShownNotice = false;
    private GameManager gameManager;
    /// <summary>
    /// Full-width x scale of the combo bar; UpdateComboBar multiplies it by (1 - value), so the
    /// scale Start sets equals UpdateComboBar(0).
    /// </summary>
    private float comboBarScale = -18;
    /// <summary>
    /// Bullet container for the current weapon; UpdateBullets and ReloadBullets look up Bullet_N
    /// children inside it.
    /// </summary>
    private GameObject m_pCurrentContainer;
	
	// Use this for initialization
	void Start () {
        // The colour must be read before anything turns it red, or red would be kept as the
        // default.
        if (!defaultTimeColorInitialized) {
            defaultTimeColor = StageTimeLeftText.color;
            defaultTimeColorInitialized = true;
        }
        gameManager = GameManager.Instance;       
        gameManager.Localization.TranslateText(PauseGameText, "{press_to_pause}");
        gameManager.Localization.TranslateText(AlertBossTextField, "{kill_the_boss}");        
        gameManager.Localization.TranslateText(ScoreLabel, "{hud_score}");
        gameManager.Localization.TranslateText(AlertBarTextField, "{alert_level_bar}");
        gameManager.Localization.TranslateText(ComboBarTextField, "{combo}");
        gameManager.Localization.TranslateText(BulletBarTextField, "{focus_mode_bar}");
        gameManager.Localization.TranslateText(HeadshotLabel, "{flyer_headshot}");
        gameManager.Localization.TranslateText(HideBodyLabel, "{flyer_hidebody}");
        timeRedShownNotice = false;
        // Bonus and malus texts are shown and hidden through their parent object, so hiding the
        // parent hides the whole popup.
        MalusText.gameObject.transform.parent.gameObject.SetActive(false);
        AlertBoss.SetActive(false);
        Combo.SetActive(false);
        ComboBar.transform.localScale = new Vector3(comboBarScale, ComboBar.transform.localScale.y, ComboBar.transform.localScale.z);
    }
	
    /// <summary>
    /// Runs on each entry to the HUD page: hides every transient effect, flyer and reload prompt,
    /// restores the timer colour and redraws the ammo row from Player.Bullets.
    /// </summary>
    void OnEnterGameHUDPage(UIPage pPage) {
        AlertEffect.SetActive(false);
        BulletTimeEffect.SetActive(false);
        BonusText.gameObject.transform.parent.gameObject.SetActive(false);
        MalusText.gameObject.transform.parent.gameObject.SetActive(false);
        HeadshotFlyer.gameObject.SetActive(false);
        HiddenBodyFlyer.gameObject.SetActive(false);
		ReloadText.gameObject.SetActive(false);
		ReloadKeyIcon.SetActive(false);
        timeRedShownNotice = false;
        AlertBoss.SetActive(false);
        if (!defaultTimeColorInitialized) {
            defaultTimeColor = StageTimeLeftText.color;
            defaultTimeColorInitialized = true;
        }
        // The label is reset to the default colour, but timeIsRed is seeded from timeWasRed, and
        // the next UpdateStageTimeText decides from that flag whether to switch colour.
        timeIsRed = timeWasRed;
        StageTimeLeftText.color = defaultTimeColor;
        StageTimeLeftText.ApplyParameters();
        // Containers must be set up before UpdateBullets so the count is drawn in the row for the
        // current weapon.
        InitBulletsContainers();
        UpdateBullets(Player.Bullets);
    }

    /// <summary>
    /// Caches the four Bullets1 to Bullets4 children on first use, then shows only the child named
    /// Bullets plus AmmoClip, e.g. AmmoClip 3 selects Bullets3. A clip value with no matching child
    /// makes FindChild return null, and the .gameObject access then throws.
    /// </summary>
    private void InitBulletsContainers() {
        if(m_pCurrentContainer != null) {
            m_pCurrentContainer.SetActive(true);
        }
        if(m_pBulletsContainer1 == null) {
            m_pBulletsContainer1 = transform.FindChild("Bullets1").gameObject;
        }
        if(m_pBulletsContainer2 == null) {
            m_pBulletsContainer2 = transform.FindChild("Bullets2").gameObject;
        }
        if(m_pBulletsContainer3 == null) {
            m_pBulletsContainer3 = transform.FindChild("Bullets3").gameObject;
        }
		if(m_pBulletsContainer4 == null) {
            m_pBulletsContainer4 = transform.FindChild("Bullets4").gameObject;
        }

		m_pCurrentContainer = transform.FindChild("Bullets" + GameManager.CurrentWeapon.AmmoClip ).gameObject;
		
        m_pBulletsContainer1.SetActive(false);
        m_pBulletsContainer2.SetActive(false);
        m_pBulletsContainer3.SetActive(false);
		m_pBulletsContainer4.SetActive(false);
        m_pCurrentContainer.SetActive(true);
    }
	
	/// <summary>
	/// Returns silently when no text is assigned; otherwise it shows the parent, restarts the child
	/// animation from its start and sets the text. ShowMalusText works the same way for the malus
	/// text.
	/// </summary>
	public void ShowBonusText(string strText) {
		if(BonusText == null)
			return;

		BonusText.gameObject.transform.parent.gameObject.SetActive(true);
		BonusText.gameObject.GetComponentInChildren<Animation>().Rewind();
		BonusText.gameObject.GetComponentInChildren<Animation>().Play();
		BonusText.text = strText;
	}
	public void ShowMalusText(string strText) {
		if(MalusText == null)
			return;

		MalusText.gameObject.transform.parent.gameObject.SetActive(true);
		MalusText.gameObject.GetComponentInChildren<Animation>().Rewind();
		MalusText.gameObject.GetComponentInChildren<Animation>().Play();
		MalusText.text = strText;
	}

	/// <summary>
	/// Does nothing while the HUD object is inactive. Otherwise it writes the formatted value to
	/// the label and turns it red at 10 or below, back to the default above 10. For example, 11
	/// then 10 turns it red and a later 15 restores it. ApplyParameters runs only on those two
	/// transitions.
	/// </summary>
	public void UpdateStageTimeText(int iSeconds) {

        if (!gameObject.activeSelf)
            return;

        StageTimeLeftText.text = DALTETEC.Core.StringUtils.MillisecondsToTime(iSeconds, false);
        
        bool isLowTime = iSeconds <= 10; //bei bei 10 sekunden rot ansagen
        if (!timeRedShownNotice) {
            timeRedShownNotice = true;
        }

        if (isLowTime && !timeIsRed) {
            StageTimeLeftText.color = Color.red;
            StageTimeLeftText.ApplyParameters();
            timeIsRed = true;
            timeWasRed = false;
        }
        else if (timeIsRed && !isLowTime) {
            StageTimeLeftText.color = defaultTimeColor;
            StageTimeLeftText.ApplyParameters();
            timeIsRed = false;
            timeWasRed = true;
		}
   }

	/// <summary>
	/// Refills the row: activates Bullet_0 up to Bullet_(StatAmmo-1) where present, sets
	/// Player.Bullets to StatAmmo and hides the reload prompt and key icon. Containers are set up
	/// first if the page entry has not done it.
	/// </summary>
	public void ReloadBullets () {
		if ( m_pCurrentContainer == null )
			InitBulletsContainers();
		
        int iTotalTransforms = GameManager.CurrentWeapon.StatAmmo;

		for (int i = 0; i < iTotalTransforms; i++)
        {
			Transform reloadBullet = m_pCurrentContainer.transform.FindChild( "Bullet_" + i);
			if ( reloadBullet ){
				reloadBullet.gameObject.SetActive(true);
			}
        }
        Player.Bullets = iTotalTransforms;
		ReloadText.gameObject.SetActive(false); 
		ReloadKeyIcon.SetActive(false);
	}

	/// <summary>
	/// Shows bullet i only when iCount &gt; i; with StatAmmo 6 and iCount 4, Bullet_0 to Bullet_3
	/// are shown and Bullet_4 and Bullet_5 are hidden. A missing container is looked up here
	/// without caching the four containers or hiding the others.
	/// </summary>
	public void UpdateBullets( int iCount ){
		if ( m_pCurrentContainer == null )
			m_pCurrentContainer = transform.FindChild("Bullets" + GameManager.CurrentWeapon.AmmoClip ).gameObject;
		
        int iTotalTransforms = GameManager.CurrentWeapon.StatAmmo;

		for( int i = 0; i < iTotalTransforms; ++i){
			Transform bullet = m_pCurrentContainer.transform.FindChild( "Bullet_" + i);
			if ( bullet ){
				bullet.gameObject.SetActive(iCount > i);
			}
		}
		// At zero or below the reload prompt appears and is translated here. gameManager is
		// fetched if Start has not set it yet, because page entry also calls this method.
		ReloadText.gameObject.SetActive(iCount <=0); 
        if (iCount <= 0) {
            if (gameManager == null) {
                gameManager = GameManager.Instance;
            }
            gameManager.Localization.TranslateText(ReloadText, "{reload}");
            ReloadKeyIcon.SetActive(true);
        }
	}


    /// <summary>
    /// Only one flyer plays at a time: the other is hidden before this one restarts from its first
    /// frame. ShowHiddenBodyFlyer mirrors this.
    /// </summary>
    public void ShowHeadshotFlyer() {
        HiddenBodyFlyer.gameObject.SetActive(false);
        HeadshotFlyer.gameObject.SetActive(true);
        HeadshotFlyer.gameObject.GetComponentInChildren<Animation>().Rewind();
        HeadshotFlyer.gameObject.GetComponentInChildren<Animation>().Play();
    }

    public void ShowHiddenBodyFlyer() {
        HeadshotFlyer.gameObject.SetActive(false);
        HiddenBodyFlyer.gameObject.SetActive(true);
        HiddenBodyFlyer.gameObject.GetComponentInChildren<Animation>().Rewind();
        HiddenBodyFlyer.gameObject.GetComponentInChildren<Animation>().Play();
    }

	/// <summary>
	/// Exactly one crosshair is active for AmmoClip values 1 to 4, and none for any other value.
	/// </summary>
	public void ShowCrosshair(){		
		Crosshair1.SetActive(GameManager.CurrentWeapon.AmmoClip == 1);
		Crosshair2.SetActive(GameManager.CurrentWeapon.AmmoClip == 2);
		Crosshair3.SetActive(GameManager.CurrentWeapon.AmmoClip == 3);
		Crosshair4.SetActive(GameManager.CurrentWeapon.AmmoClip == 4);
	 }
	
	public void HideCrosshair( ){
		Crosshair1.SetActive(false);
		Crosshair2.SetActive(false);
		Crosshair3.SetActive(false);
		Crosshair4.SetActive(false);
	}

    /// <summary>
    /// value is the fill fraction, giving scale x = -18 * (1 - value): 0.25 gives -13.5, and 1
    /// gives 0, which collapses the bar. Values outside 0 to 1 overshoot the full width or flip the
    /// sign.
    /// </summary>
    public void UpdateComboBar(float value) {
        ComboBar.transform.localScale = new Vector3(comboBarScale * (1 - value), ComboBar.transform.localScale.y, ComboBar.transform.localScale.z);
    }

    public void HideComboBar() {
        Combo.SetActive(false);
    }

    public void ShowComboBar() {
        Combo.SetActive(true);
    }

    /// <summary>
    /// Only multipliers 2 to 5 have a badge; 1 or any other value hides all four.
    /// </summary>
    public void UpdateComboBarMultiplier(int value) {
        Combo_x2.SetActive(value == 2);
        Combo_x3.SetActive(value == 3);
        Combo_x4.SetActive(value == 4);
        Combo_x5.SetActive(value == 5);
    }
}
