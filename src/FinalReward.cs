/*
 * Shows the final reward page. On entry it localizes its texts, replays the page animation from
 * the start and records in PlayerData that the final reward was reached. Continue, by button or
 * Space, returns to the start page.
 */
using UnityEngine;

public class FinalReward : MonoBehaviour {
		
	public UITextField tfTitle;
	public UITextField tfFeedback;
	
	public UIButton ContinueButton;
	public UITextField ContinueButtonLabel;
	public GameObject btMenu;
	
	
	private Animation anim;
	private bool spaceReleased;
	
	
	private void OnEnterRewardFinalPage( UIPage pPage )
	{
		Debug.Log("--- OnEnterRewardFinalPage ---");
		
		GameManager gm = GameManager.Instance;

		gm.Localization.TranslateText(tfTitle, "{reward_fin_congrats1}");
		gm.Localization.TranslateText(tfFeedback, "{reward_fin_congrats2}");
		gm.Localization.TranslateText(ContinueButtonLabel, "{continue}");
		
		anim = transform.FindChild("animation").GetComponent<Animation>();
		// Setting normalizedTime to 0 and sampling shows the first frame at once, so re-entering
		// the page restarts the animation.
		anim[anim.clip.name].normalizedTime = 0;
		anim.Sample();
		anim.Play();
		
		PlayerData.FinalRewardDone= true;
		PlayerData.Save();
	}


	
	private void OnContinueClick(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		
		GameManager.Instance.ReturnToStartPage();
	}
	private void OnNorronorButtonClick( UIButton kButton )
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
		GameManager.Instance.OnNorronorBtnClick ();
	}
	private void Update()
	{

		// Any frame without a fresh Space press sets spaceReleased, so a press on the very first
		// Update frame is ignored. Later presses act only while the button is active and not
		// disabled.
		if(Input.GetKeyDown(KeyCode.Space) && spaceReleased)
		{
			if(ContinueButton.gameObject.activeInHierarchy && ContinueButton.State != UIButton.StateType.DISABLED)
				OnContinueClick(ContinueButton);
		}
		else
		{
			spaceReleased=true;
		}
		
	}	

}
