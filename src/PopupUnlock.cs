/*
 * Unlock notice whose text is set by RewardPage. Each showing restarts the Unlocked@ clip from its
 * start. Update pops the popup once the clip reaches its end and sets normalized time back to 0,
 * so it pops only once.
 */
using UnityEngine;

public class PopupUnlock : MonoBehaviour {

	public UITextField UnlockedText;

	private Animation m_pAnim;

	void OnEnable()
	{
		if (m_pAnim == null)
		{
			m_pAnim = transform.FindChild("UnlockedAnim").gameObject.GetComponentInChildren<Animation>();
		}

		m_pAnim["Unlocked@"].speed = 1f;
		m_pAnim["Unlocked@"].normalizedTime = 0f;
		m_pAnim.Sample();
		m_pAnim.Play("Unlocked@");
	}

	void Update()
	{
		if (m_pAnim == null)
		{
			m_pAnim = transform.FindChild("UnlockedAnim").gameObject.GetComponentInChildren<Animation>();
		}

		if(m_pAnim["Unlocked@"].normalizedTime >= 1f)
		{
			m_pAnim["Unlocked@"].normalizedTime = 0f;
			GameManager.Instance.uiManager.PopPopup();
		}
	}

}
