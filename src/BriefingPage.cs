/*
 * Shows the briefing for the next mission. On entering the page it localizes the title,
 * description and button texts, shows the one boss image that matches PlayerData.lastStage, and
 * plays the child animation from its start. On exit it stops the animation, resets it to its first
 * frame and moves it to a fixed local position. Continuing, by button click or by pressing Space
 * while the button is active, plays a click, switches to the loading page and then loads the
 * stage.
 */
using UnityEngine;

public class BriefingPage : MonoBehaviour
{
    public GameObject bossImg1;
    public GameObject bossImg2;
    public GameObject bossImg3;
    public GameObject bossImg4;

    public UITextField titleTextField;
    public UITextField descrTextField;

    public UIButton ButtonContinue;

    private Animation anim;

    private void OnEnterBriefingPage(UIPage kPage)
    {
        Debug.Log("[ UI ] : ---------------------------- > BriefingPage::OnEnterBriefingPage");

        GameManager game = GameManager.Instance;

        game.Localization.TranslateText(ButtonContinue.GetComponentInChildren<UITextField>(), "{continue}");
        // The key is built from the next stage number, so lastStage 0 gives "{mission1_brief}".
        game.Localization.TranslateText(descrTextField, "{mission" + (PlayerData.lastStage + 1) + "_brief}");
        game.Localization.TranslateText(titleTextField, "{brief_room_choose}");
        
        // Exactly one image is visible when lastStage is 0 to 3; any other value hides all four.
        bossImg1.SetActive(PlayerData.lastStage == 0);
        bossImg2.SetActive(PlayerData.lastStage == 1);
        bossImg3.SetActive(PlayerData.lastStage == 2);
        bossImg4.SetActive(PlayerData.lastStage == 3);

        // The Animation on the child named "animation" is looked up once and then cached; both
        // enter and exit do this because either may run first.
        if ( this.anim == null )
        {
            anim = this.transform.FindChild("animation").GetComponent<Animation>();
        }

        // Restart animation
        anim.Rewind();
        // Sample right after Rewind applies the first-frame pose at once, so the end of an earlier
        // playback is not shown before Play starts.
        anim.Sample();
        anim.Play();
    }

    private void OnExitBriefingPage(UIPage kPage)
    {
        Debug.Log("[ UI ] : ---------------------------- > HelpPage::OnExitBriefingPage");
        if (this.anim == null)
        {
            anim = this.transform.FindChild("animation").GetComponent<Animation>();
        }
        anim.Stop();
        anim.Rewind();
        anim.Sample();

        anim.gameObject.transform.localPosition = new Vector3(-10, 6, 0);
    }

    void OnContinueClick(UIButton button)
    {
        GameAudioManager.Instance.PlaySound("click");
        
        GameManager.Instance.uiManager.GoToPage("LoadingPage"); 
        GameManager.Instance.LoadStage();
    }

	void OnNorronorButtonClick(UIButton kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
		
		GameManager.Instance.OnNorronorBtnClick();
	}


    void Update()
    {
        // Space only triggers continue while the button is in the ACTIVE state, so the shortcut
        // follows the button's own enabled state.
        if (Input.GetKeyDown(KeyCode.Space) && ButtonContinue.State == UIButton.StateType.ACTIVE)
        {
            OnContinueClick(ButtonContinue);
        }
	}
}
