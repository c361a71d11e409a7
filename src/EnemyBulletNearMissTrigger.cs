/*
 * Pairs an enemy with a bullet as plain references, with no behaviour.
 */
using UnityEngine;

public class EnemyBulletNearMissTrigger : MonoBehaviour {
	public Enemy enemy;
	
	public Bullet bullet;
}
