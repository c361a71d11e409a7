/*
 * Translates the spacebar label and the first five help texts each time the loading page is
 * entered.
 */
using UnityEngine;

public class LoadingPage : MonoBehaviour {

    public UITextField TextField1;
    public UITextField TextField2;
    public UITextField TextField3;
    public UITextField TextField4;
    public UITextField TextField5;
    public UITextField TextFieldSpaceBar;
    public UITextField LoadingTextNum;
    
    void OnEnterLoadingPage(UIPage pPage) {

        // The keys are the same as the first five help-page keys, so both screens show identical
        // instructions.
        GameManager m = GameManager.Instance;

        m.Localization.TranslateText(TextFieldSpaceBar, "{spacebar}");
        m.Localization.TranslateText(TextField1, "{help_aim}");
        m.Localization.TranslateText(TextField2, "{help_shoot}");
        m.Localization.TranslateText(TextField3, "{help_zoom}");
        m.Localization.TranslateText(TextField4, "{help_recharge}");
        m.Localization.TranslateText(TextField5, "{help_supershoot}");
    }
}
