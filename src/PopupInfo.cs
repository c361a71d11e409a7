/*
 * Shows a tip popup whose title and text keys are placed in the static tipsTitle and tipsText
 * before it opens, and resolves them to localized strings on each show.
 */
using UnityEngine;

public class PopupInfo : MonoBehaviour {
	
	public static string	tipsTitle;
	public static string	tipsText;
    public UITextField title;
    public UITextField descr;

	// Use this for initialization
	void OnShow (UIPopup popup) {
				
		title.text = LocalizationsManager.Instance.GetString(tipsTitle);
		descr.text = LocalizationsManager.Instance.GetString(tipsText);
	}

	void Signal_OnCloseButtonRelease (UIButton button) {
		
		GameAudioManager.Instance.PlaySound("click");
		GameManager.Instance.uiManager.PopPopup();
  	}
}
