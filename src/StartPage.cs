/*
 * Title page. On entry it translates the play and more-games labels. The first visit plays the
 * intro animation in full, and later visits jump straight to its final frame. The buttons lead to
 * the choose page or open an outside page in a new window.
 */
using UnityEngine;

public class StartPage : MonoBehaviour {

	public UIButton ButtonPlay;
	public UIButton ButtonMoreGames;

	private Animation m_pAnim;

	void Awake()
	{
		// Tells GameManager the UI has loaded as soon as this object awakes.
		GameManager.Instance.UiLoaded();

	}

	void OnEnterStartPage(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > StartPage::OnEnterStartPage "+ (GameManager.Instance.Localization == null));

		GameManager gm = GameManager.Instance;

		gm.Localization.TranslateText(ButtonPlay.GetComponentInChildren<UITextField>(), "{play}");
		gm.Localization.TranslateText(ButtonMoreGames.GetComponentInChildren<UITextField>(), "{moregames}");

		if(m_pAnim == null)
		{
		    m_pAnim = transform.FindChild("animation").GetComponent<Animation>();
		}
		
		// isIntroEnabled is fixed to false, so only gm.firstTimeInStartPage decides the branch.
		// That flag is then cleared, so later entries set StartPage@ to normalized time 1, its
		// last frame.
		bool isIntroEnabled = false;
		
		if(gm.firstTimeInStartPage && !isIntroEnabled)
		{
			gm.firstTimeInStartPage = false;
			m_pAnim.Rewind();
			m_pAnim.Sample();
			m_pAnim.Play();
		}
		else
		{
			m_pAnim["StartPage@"].normalizedTime = 1.0f;
			m_pAnim.Sample();
			m_pAnim.Play();
		}


	}
	
	void OnPlayClick(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		GameManager.Instance.uiManager.GoToPage("ChoosePage");
	}
	
	void OnNorronorButtonClick(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
		GameManager.Instance.OnNorronorBtnClick();
	}
	
	void OnMoreGamesClick(UIButton pButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
		GameManager.Instance.OnMoreGamesBtnClick();
	}
}
