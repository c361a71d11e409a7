/*
 * Pause popup. Start translates the help and pause labels, and two sound buttons always show the
 * opposite of the current audio state. OnEnable syncs the buttons again each time the popup is
 * shown, because audio may have changed while the popup was hidden. Each sound click swaps which
 * button is visible and then turns audio on or off, so one button stays visible. Exit pushes
 * another popup above this one, and Resume pops the front popup.
 */
using UnityEngine;

public class PopupPause : MonoBehaviour {

	public UITextField GamePausedLabel;

	public UITextField TextField1;
	public UITextField TextField2;
	public UITextField TextField3;
	public UITextField TextField4;
	public UITextField TextField5;
	public UITextField TextFieldSpaceBar;
	public UITextField TextFieldPause;

	public UIButton SoundOffButton;
	public UIButton SoundOnButton;


	// Use this for initialization
	void Start () 
	{
		GameManager gm = GameManager.Instance;

		gm.Localization.TranslateText(TextFieldSpaceBar, "{spacebar}");
		gm.Localization.TranslateText(TextField1, "{help_aim}");
		gm.Localization.TranslateText(TextField2, "{help_shoot}");
		gm.Localization.TranslateText(TextField3, "{help_zoom}");
		gm.Localization.TranslateText(TextField4, "{help_recharge}");
		gm.Localization.TranslateText(TextField5, "{help_supershoot}");

		gm.Localization.TranslateText(GamePausedLabel, "{ingame_paused}");

		// The sound buttons are optional as a pair. Only SoundOffButton is checked for null, so
		// SoundOnButton must be assigned whenever SoundOffButton is.
		if(SoundOffButton != null)
		{
			SoundOffButton.gameObject.SetActive(false);
			SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
			SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);
		}
		
	}
	
	void OnEnable () 
	{
		if(SoundOffButton != null)
		{
			SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
			SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);
		}
	}
	
	void OnSoundOffClick(UIButton pButton)
	{
		Debug.Log("OnSoundOffClick");
		GameAudioManager.Instance.PlaySound("click");
		// The off button is only visible while audio is disabled, so clicking it turns audio on.
		// The click sound plays before the change.
		SoundOffButton.gameObject.SetActive(false);
		SoundOnButton.gameObject.SetActive(true);
		GameAudioManager.Instance.EnableAudio();
	}
	
	void OnSoundOnClick(UIButton pButton)
	{
		Debug.Log("OnSoundOnClick");
		GameAudioManager.Instance.PlaySound("click");
		SoundOnButton.gameObject.SetActive(false);
		SoundOffButton.gameObject.SetActive(true);
		GameAudioManager.Instance.DisableAudio();
	}
	
	void OnExitClick(UIButton pButton)
	{
		Debug.Log("OnExitClick");
		GameAudioManager.Instance.PlaySound("click");
		// This popup stays in the stack and PopupExit is pushed above it.
		GameManager.Instance.uiManager.PushPopup("PopupExit", true);
	}
	
	void OnResumeClick(UIButton kButton)
	{
		Debug.Log("OnResumeClick");
		GameAudioManager.Instance.PlaySound("click");
		GameManager.Instance.uiManager.PopPopup();
	}
	
}
