using UnityEngine;

/// <summary>
/// A text on screen. A new color shows only once ApplyParameters is called.
/// </summary>
public class UITextField : MonoBehaviour
{
	public string text;
	public Color color = Color.white;

	private Color m_kAppliedColor;

	public Color AppliedColor
	{
		get { return m_kAppliedColor; }
	}

	void Awake()
	{
		m_kAppliedColor = color;
	}

	public void ApplyParameters()
	{
		m_kAppliedColor = color;
	}
}
