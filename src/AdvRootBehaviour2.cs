/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class AdvRootBehaviour2 : MonoBehaviour
{
	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
}
