/*
 * Highscores popup listing four stages. Its labels are localized once in Awake, and its intro
 * animation replays on every show. Each stage slot opens that stage's highscore list through the
 * manager component on the object tagged GameManagers.
 */
using UnityEngine;

public class PopupHighscores : MonoBehaviour {
    public UITextField StageName1;
    public UITextField StageName2;
    public UITextField StageName3;
    public UITextField StageName4;

    public UITextField HighscoresLabel;
    public UITextField BackText;

    private Animation m_pAnim;

    void OnShow(UIPopup pPopup) {
        // The animation is found lazily under the child named animation; Sample after Rewind
        // applies its first frame before Play.
        if (m_pAnim == null) {
            m_pAnim = transform.FindChild("animation").GetComponent<Animation>();
        }
        m_pAnim.Rewind();
        m_pAnim.Sample();
        m_pAnim.Play();
    }
	
	// Use this for initialization
	void Awake () {
		GameManager m = GameManager.Instance;

        m.Localization.TranslateText(BackText, "{back}");
        m.Localization.TranslateText(HighscoresLabel, "{highscore_title}");
        m.Localization.TranslateText(StageName1, "{stage1_name}");
        m.Localization.TranslateText(StageName2, "{stage2_name}");
        m.Localization.TranslateText(StageName3, "{stage3_name}");
        m.Localization.TranslateText(StageName4, "{stage4_name}");

	}

	
	void OnBackClick(UIButton kButton) {
		GameAudioManager.Instance.PlaySound("click");

		UIManager uiManager = GameManager.Instance.uiManager;
		uiManager.PopPopup();
	}

	//aggiunti codici per aprire l'highscore specifico solo di quella mappa
	void OnStageSlotClick1(UIButton kButton) {
		GameAudioManager.Instance.PlaySound("click");
		GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores( new NorronorAPIManager.HighscoreData( 1,"SAINT PETERSBURG"));
	}
	
	void OnStageSlotClick2(UIButton kButton) {
		GameAudioManager.Instance.PlaySound("click");
		GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores( new NorronorAPIManager.HighscoreData( 2,"TIJUANA"));
	}
	
	void OnStageSlotClick3(UIButton kButton) {
		GameAudioManager.Instance.PlaySound("click");
		GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores( new NorronorAPIManager.HighscoreData( 3,"KYOTO"));
	}
	
	void OnStageSlotClick4(UIButton kButton) {
		GameAudioManager.Instance.PlaySound("click");
		GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores( new NorronorAPIManager.HighscoreData( 4,"LOS ANGELES"));
	}
}
