using UnityEngine;

/// <summary>
/// Puts localized texts into text fields; it sits on the "LanguageSelector" object.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	/// <summary>
	/// A null field is skipped: fields looked up under an inactive object come back null.
	/// </summary>
	public void TranslateText(UITextField pTextField, string strKey)
	{
		if(pTextField == null)
			return;

		pTextField.text = LocalizationsManager.Instance.GetString(strKey);
	}
}
