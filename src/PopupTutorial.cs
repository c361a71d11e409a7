/*
 * Tutorial popup. Start translates the help labels. Clicking the play button and pressing Space
 * both run StartGameplay, which either starts a session or closes the popup.
 */
using UnityEngine;

public class PopupTutorial : MonoBehaviour {

	public UITextField TextField1;
	public UITextField TextField2;
	public UITextField TextField3;
	public UITextField TextField4;
	public UITextField TextField5;
	public UITextField TextFieldSpaceBar;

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

	}
	
	void OnShow(UIPopup pPopup)
	{

	}
	
	void OnHide(UIPopup pPopup)
	{

	}
	
	void OnPlayButtonClick(UIButton kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		StartGameplay ();
	}

	void StartGameplay()
	{
		GameManager gm = GameManager.Instance;
		
		// Only an object named PopupTutorial, shown while the game is in the Slideshow state,
		// starts a gameplay session. Any other object name or game state only pops the front
		// popup.
		if(name == "PopupTutorial" && gm.GameState == GameManager.GameStates.Slideshow)
		{
			gm.StartGameplaySession();
		}
		else
		{
			GameManager.Instance.uiManager.PopPopup();
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			StartGameplay();
		}
	}
	
}
