/*
 * Quit-confirmation popup: its text is localized on each show, confirming clears the popup stack
 * and returns to the start page, and cancelling pops only this popup.
 */
using UnityEngine;

public class PopupExit : MonoBehaviour {

    public GameObject TextField_Quit;

	void OnShow(UIPopup pPopup) {
		GameManager.Instance.Localization.TranslateText(TextField_Quit.GetComponent<UITextField>(), "{ingame_quit}");
    }

    void OnConfirmButtonClick(UIButton kButton) {
        Debug.Log("*** OnConfirmButtonClick ***");
        GameManager.Instance.uiManager.ClearPopups();
        GameManager.Instance.ReturnToStartPage();
        GameManager.Instance.uiManager.PopPopup();
    }

    void OnCancelButtonClick(UIButton kButton) {
        GameManager.Instance.uiManager.PopPopup();
    }
}
