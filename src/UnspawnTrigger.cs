/*
 * Deactivates an enemy's whole object when one of its body-part colliders enters this trigger.
 */
using UnityEngine;

public class UnspawnTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other) {
		BodyPartData bodyPartData = other.gameObject.GetComponent<BodyPartData>();
		
		if(bodyPartData != null) {
			bodyPartData.EnemyGo.SetActive(false);
		}
	}
}
