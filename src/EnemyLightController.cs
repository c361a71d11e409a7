/*
 * Keeps a light aimed two units ahead of its enemy; once the enemy dies, it hides the renderer and
 * light and stops updating.
 */
using UnityEngine;

public class EnemyLightController : MonoBehaviour {
	public Enemy enemy;
			
	Light light;
	
	bool lightOn_ = true;
		
	void Awake() {
		lightOn_ = true;
		light = GetComponent<Light>();
	}
	
	void Update () {
		if (lightOn_ == false) {
			return;
		}
		
		if (enemy.IsDead) {
			renderer.enabled = false;
			if (light != null) {
				light.enabled = false;
			}
			lightOn_ = false;
		}
		
		transform.LookAt(enemy.gameObject.transform.position + (enemy.gameObject.transform.forward * 2.0f), Vector3.up);
					
	}	
}
