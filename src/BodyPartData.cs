using UnityEngine;

/// <summary>
/// Sits on each collider of a guard's body and links it to the guard's root object.
/// </summary>
public class BodyPartData : MonoBehaviour
{
	public GameObject EnemyGo;
}
