/*
 * Animates a weapon model in a selection view. It starts tiny and hidden. Each frame its scale
 * eases toward 0.85 while selected, when it also spins at 55 degrees per second, or toward 0.001
 * otherwise. The child model is hidden below scale 0.1.
 */
using UnityEngine;

public class WeaponPreview : MonoBehaviour
{
	private bool isSelected;
	
	GameObject weaponGo;
	
	public bool IsSelected
	{
		set { isSelected = value; }
	}

    void Start()
    {
        weaponGo = transform.GetChild(0).gameObject;

        // Start small
        transform.localScale = Vector3.one*0.01f;

		// Hide when small
		weaponGo.SetActive(false);
	}

    void Update()
    {
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

        // Selected? Rotate!
        if (isSelected)
        {
            transform.Rotate(Vector3.up, 55.0f*deltaTime, Space.Self);
        }

		// Grow when selected
		transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one*(isSelected ? 0.85f : 0.001f), deltaTime*10.0f);

		// Toggle visibility for performance
		weaponGo.SetActive(transform.localScale.x > 0.1f);
    }
	
}
