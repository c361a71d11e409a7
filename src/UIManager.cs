using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the UI root and knows every page and popup below it by object name. One page is shown at
/// a time; popups are shown on a stack over it, and a modal popup takes the clicks from what lies
/// under it.
/// </summary>
public class UIManager : MonoBehaviour
{
	private Dictionary<string, UIPage> m_kPages = new Dictionary<string, UIPage>();
	private Dictionary<string, UIPopup> m_kPopups = new Dictionary<string, UIPopup>();
	private List<UIPopup> m_kPopupStack = new List<UIPopup>();
	private List<bool> m_kModalStack = new List<bool>();
	private UIPage m_pActivePage;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		foreach(UIPage pPage in GetComponentsInChildren<UIPage>(true))
		{
			m_kPages[pPage.name] = pPage;
		}
		foreach(UIPopup pPopup in GetComponentsInChildren<UIPopup>(true))
		{
			m_kPopups[pPopup.name] = pPopup;
		}
	}

	public string ActivePageName
	{
		get { return m_pActivePage != null ? m_pActivePage.name : string.Empty; }
	}

	public UIPopup FrontPopup
	{
		get { return m_kPopupStack.Count > 0 ? m_kPopupStack[m_kPopupStack.Count - 1] : null; }
	}

	/// <summary>
	/// Closes the popups opened over the current page, leaves it and enters the named one; going to
	/// the current page enters it again.
	/// </summary>
	public void GoToPage(string strPageName)
	{
		UIPage pPage = m_kPages[strPageName];

		ClearPopups();
		if(m_pActivePage != null)
		{
			SendPageMessage(m_pActivePage, m_pActivePage.ExitMessage);
			m_pActivePage.gameObject.SetActive(false);
		}

		m_pActivePage = pPage;
		pPage.gameObject.SetActive(true);
		SendPageMessage(pPage, pPage.EnterMessage);
	}

	public void PushPopup(string strPopupName, bool bModal)
	{
		UIPopup pPopup = m_kPopups[strPopupName];

		// A popup pushed again while open (another info button) moves to the front and is shown anew.
		int iIndex = m_kPopupStack.IndexOf(pPopup);
		if(iIndex >= 0)
		{
			m_kPopupStack.RemoveAt(iIndex);
			m_kModalStack.RemoveAt(iIndex);
		}

		pPopup.gameObject.SetActive(true);
		m_kPopupStack.Add(pPopup);
		m_kModalStack.Add(bModal);
		pPopup.SendMessage("OnShow", pPopup, SendMessageOptions.DontRequireReceiver);
	}

	public void PopPopup()
	{
		if(m_kPopupStack.Count == 0)
			return;

		UIPopup pPopup = FrontPopup;
		m_kPopupStack.RemoveAt(m_kPopupStack.Count - 1);
		m_kModalStack.RemoveAt(m_kModalStack.Count - 1);
		pPopup.SendMessage("OnHide", pPopup, SendMessageOptions.DontRequireReceiver);
		pPopup.gameObject.SetActive(false);
	}

	public void ClearPopups()
	{
		while(m_kPopupStack.Count > 0)
			PopPopup();
	}

	public bool IsPopupInStack(string strPopupName)
	{
		foreach(UIPopup pPopup in m_kPopupStack)
		{
			if(pPopup.name == strPopupName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when a modal popup is open and the object is neither under the topmost modal popup nor
	/// under a popup above it. A page's nav bar sits above the popups and is never covered.
	/// </summary>
	public bool IsBlocked(GameObject pObject)
	{
		int iModal = m_kModalStack.LastIndexOf(true);
		if(iModal < 0)
			return false;

		for(Transform pParent = pObject.transform; pParent != null; pParent = pParent.parent)
		{
			if(pParent.GetComponent<NavBar>() != null)
				return false;
		}

		for(int i = iModal; i < m_kPopupStack.Count; i++)
		{
			if(pObject.transform.IsChildOf(m_kPopupStack[i].transform))
				return false;
		}
		return true;
	}

	private void SendPageMessage(UIPage pPage, string strMessage)
	{
		if(!string.IsNullOrEmpty(strMessage))
			pPage.SendMessage(strMessage, pPage, SendMessageOptions.DontRequireReceiver);
	}
}
