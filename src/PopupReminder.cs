/*
 * Reminder popup. Each time it is shown it translates its text and then closes itself after one
 * second of the master time source. Setting m_timer to -1 afterwards makes PopPopup run only once
 * per showing.
 */
using UnityEngine;

public class PopupReminder : MonoBehaviour {

	public GameObject TextField_Remind;
	private float m_timer;
	
	void OnEnable()
	{
		m_timer = 1.0f;
		LocalizationUtils lUtils = GameObject.Find("LanguageSelector").GetComponent<LocalizationUtils>();
		lUtils.TranslateText(TextField_Remind.GetComponent<UITextField>(), "{tutorial_target}");
	}
	
	void Update ()
	{
		if (m_timer < 0)
			return;
		
		m_timer -= TimeManager.Instance.MasterSource.DeltaTime;
		if (m_timer <= 0)
		{
			GameManager.Instance.uiManager.PopPopup();
			m_timer = -1f;
		}
	}
}
