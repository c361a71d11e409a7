/*
 * Runs a three-page help screen. On entry it localizes every label, resets to page 1 and replays
 * an intro animation; the arrow handlers then step pageId and show the matching page. The page to
 * return to comes from the static PrevPageName, which callers set before navigating here and which
 * the back handler reads. On exit the animation is stopped and rewound so the next entry starts
 * from its first frame.
 */
using UnityEngine;

public class HelpPage : MonoBehaviour {
    /// <summary>
    /// Set by the navigation bar before it switches to HelpPage; read by OnBackClick.
    /// </summary>
    public static string PrevPageName;

    public UITextField TextField1;
    public UITextField TextField2;
    public UITextField TextField3;
    public UITextField TextField4;
    public UITextField TextField5;
    public UITextField TextField6;
    public UITextField TextField7;
    public UITextField TextField8;
    public UITextField TextField9;
    public UITextField TextField10;
    public UITextField TextField11;
    public UITextField TextField12;
    public UITextField TextField13;
    public UITextField TextField14;
    public UITextField TextField15;
    public UITextField TextField16;
    public UITextField TextFieldSpaceBar;
    public UIButton ButtonBack;
    public GameObject HelpPage1;
    public GameObject HelpPage2;
    public GameObject HelpPage3;
    public GameObject arrowLeft;
    public GameObject arrowRight;

    /// <summary>
    /// Found lazily under the child named animation by whichever of the enter or exit handlers runs
    /// first.
    /// </summary>
    private Animation anim;

    private int pageId = 1;
    
    void OnEnterHelpPage(UIPage kPage) {
        Debug.Log("[ UI ] : ---------------------------- > HelpPage::OnEnterHelpPage");

        GameManager m = GameManager.Instance;

        m.Localization.TranslateText(ButtonBack.GetComponentInChildren<UITextField>(), "{back}");
        m.Localization.TranslateText(TextFieldSpaceBar, "{spacebar}");
        m.Localization.TranslateText(TextField1, "{help_aim}");
        m.Localization.TranslateText(TextField2, "{help_shoot}");
        m.Localization.TranslateText(TextField3, "{help_zoom}");
        m.Localization.TranslateText(TextField4, "{help_recharge}");
        m.Localization.TranslateText(TextField5, "{help_supershoot}");
        m.Localization.TranslateText(TextField6, "{help_stealth}");
        m.Localization.TranslateText(TextField7, "{focus_mode_bar}");
        m.Localization.TranslateText(TextField8, "{alert_level_bar}");
        m.Localization.TranslateText(TextField9, "{easy}");
        m.Localization.TranslateText(TextField10, "{easy_info}");
        m.Localization.TranslateText(TextField11, "{medium}");
        m.Localization.TranslateText(TextField12, "{medium_info}");
        m.Localization.TranslateText(TextField13, "{hard}");
        m.Localization.TranslateText(TextField14, "{hard_info}");
        m.Localization.TranslateText(TextField15, "{headshots_hidebody_help}");
        m.Localization.TranslateText(TextField16, "{combo_help}");

        pageId = 1;
        
        HelpPage1.SetActive(true);
        HelpPage2.SetActive(false);
        HelpPage3.SetActive(false);
        arrowLeft.SetActive(false);
        arrowRight.SetActive(true);

        if(anim == null) {
            anim = transform.FindChild("animation").GetComponent<Animation>();
        }
        // Sample after Rewind applies the first frame at once, before Play starts.
        anim.Rewind();
        anim.Sample();
        anim.Play();
    }

    void OnExitHelpPage(UIPage kPage) {
        Debug.Log("[ UI ] : ---------------------------- > HelpPage::OnExitHelpPage");
        if(anim == null) {
            anim = transform.FindChild("animation").GetComponent<Animation>();
        }
        anim.Stop();
        anim.Rewind();
        anim.Sample();
        // After sampling, the animated object is moved to the fixed local position (-10, 6, 0),
        // overriding what the sampled frame set.
        anim.gameObject.transform.localPosition = new Vector3(-10, 6, 0);
    }

    /// <summary>
    /// Visibility is recomputed from pageId. The left arrow hides on page 1 and the right arrow on
    /// page 3, so each page shows only arrows that lead to another page.
    /// </summary>
    void OnHelpArrowLeft(UIButton pButton) {
        GameAudioManager.Instance.PlaySound("click");

        pageId--;

        HelpPage1.SetActive(pageId == 1);
        HelpPage2.SetActive(pageId == 2);
        HelpPage3.SetActive(pageId == 3);
        arrowLeft.SetActive(pageId > 1);
        arrowRight.SetActive(pageId < 3);
    }

    void OnHelpArrowRight(UIButton pButton) {
        GameAudioManager.Instance.PlaySound("click");

        pageId++;

        HelpPage1.SetActive(pageId == 1);
        HelpPage2.SetActive(pageId == 2);
        HelpPage3.SetActive(pageId == 3);
        arrowLeft.SetActive(pageId > 1);
        arrowRight.SetActive(pageId < 3);
    }

    void OnBackClick(UIButton pButton) {
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.uiManager.GoToPage(HelpPage.PrevPageName);
    }

    /// <summary>
    /// Opens an external page in a new browser window by evaluating JavaScript in the hosting web
    /// page, then notifies GameManager.
    /// </summary>
    void OnNorronorButtonClick(UIButton kButton) {
        GameAudioManager.Instance.PlaySound("click");
        Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
        GameManager.Instance.OnNorronorBtnClick();
    }
}
