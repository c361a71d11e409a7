/*
 * Spawns a splash on the water surface, at the entering object's x and z and at height waterY. For
 * HUMAN body parts the splash lasts 3.5 seconds, the enemy is told OnWaterSplash with the current
 * total time, and also OnWaterHit when it is already dead. For BULLET the splash is destroyed
 * after 2.5 seconds.
 */
using UnityEngine;

public class WaterSplashTrigger : MonoBehaviour
{
	public float waterY;

	GameManager gameManager;

	void OnTriggerEnter(Collider kCollider)
	{
		// The GameManager is fetched on the first trigger and kept.
		if(this.gameManager == null)
		{
			this.gameManager = GameManager.Instance;
		}

		if(kCollider.gameObject.CompareTag("HUMAN"))
		{
			BodyPartData bodyPartData = kCollider.gameObject.GetComponent<BodyPartData>();
			if (bodyPartData != null)
			{
                GameObject node = Instantiate(this.gameManager.levelAssets.WaterSplashPrefab, new Vector3(kCollider.gameObject.transform.position.x, this.waterY, kCollider.gameObject.transform.position.z), Quaternion.identity) as GameObject;
				Destroy(node, 3.5f);

				//call the pawn / enemy script to check if it's a drowning
				bodyPartData.EnemyGo.SendMessage("OnWaterSplash", TimeManager.Instance.MasterSource.TotalTime, SendMessageOptions.DontRequireReceiver);
				if(bodyPartData.EnemyGo.GetComponent<Enemy>().IsDead) bodyPartData.EnemyGo.SendMessage("OnWaterHit", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(kCollider.gameObject.CompareTag("BULLET"))
		{
			Destroy(Instantiate(this.gameManager.levelAssets.WaterSplashPrefab, new Vector3(kCollider.gameObject.transform.position.x, this.waterY, kCollider.gameObject.transform.position.z), Quaternion.identity), 2.5f);
		}
	}
}
