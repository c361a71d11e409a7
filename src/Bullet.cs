using UnityEngine;

/// <summary>
/// A fired bullet: flies in a straight line at constant speed on the master clock, raycasting each
/// step, and stops at the first human or solid object it meets.
/// </summary>
public class Bullet : MonoBehaviour
{
	public static float BULLET_SPEED = 350.0f;

	const float MAX_FLIGHT_TIME = 3.0f;
	const float EXPLOSION_RADIUS = 8.0f;
	const float EXPLOSION_HEARING_RADIUS = 20.0f;

	public Vector3 StartPos;
	public Vector3 StartVel;
	public float StartTime;

	public Vector3 CurrentVel
	{
		get
		{
			return PredictBulletVel(StartVel, TimeManager.Instance.MasterSource.TotalTime - StartTime);
		}
	}

	public bool IsHeadShot;
	public Enemy EnemyHeadShoot;
	public RaycastHit PredictHeadHit;
	public float PredictHitTime;

	public RaycastHit Hit;
	public bool hitSomething;
	public GameObject firstHitGameObject;

	public static Vector3 PredictBulletPos(Vector3 startPos, Vector3 startVel, float t)
	{
		return startPos + startVel * t;
	}

	public static Vector3 PredictBulletVel(Vector3 startVel, float t)
	{
		return startVel;
	}

	void Update()
	{
		if(TimeManager.Instance.MasterSource.IsPaused) return;

		float fTotalTime = TimeManager.Instance.MasterSource.TotalTime;
		float fFlightTime = fTotalTime - StartTime;
		Vector3 kPrevPos = transform.position;
		Vector3 kNewPos = PredictBulletPos(StartPos, StartVel, fFlightTime);

		// The predicted head shot lands at its time: the step ends at the head, so nothing behind it
		// is reached first.
		bool bPredictedHit = IsHeadShot && fTotalTime >= PredictHitTime;
		if(bPredictedHit)
		{
			kNewPos = PredictHeadHit.point;
		}

		transform.position = kNewPos;
		transform.rotation = Quaternion.LookRotation(CurrentVel);

		Vector3 kStep = kNewPos - kPrevPos;
		if(kStep.sqrMagnitude > 0.0f)
		{
			// BulletMiss volumes are seen here, unlike in the other raycasts.
			RaycastHit[] aHits = Physics.RaycastAll(kPrevPos, kStep.normalized, kStep.magnitude, ~(1 << LayerMask.NameToLayer("Ignore Raycast")));
			System.Array.Sort(aHits, (a, b) => a.distance.CompareTo(b.distance));

			foreach(RaycastHit kHit in aHits)
			{
				GameObject pGo = kHit.collider.gameObject;
				EnemyBulletNearMissTrigger pNearMiss = pGo.GetComponent<EnemyBulletNearMissTrigger>();

				if(pNearMiss != null)
				{
					if(pNearMiss.bullet != this)
					{
						pNearMiss.bullet = this;
						pNearMiss.enemy.OnBulletNearMiss(fTotalTime);
					}
				}
				else if(GameManager.Instance.IsHumanObj(pGo) || !GameManager.Instance.IsPenetratingObj(pGo))
				{
					OnHitObject(kHit);
					return;
				}
			}
		}

		if(bPredictedHit)
		{
			OnHitObject(PredictHeadHit);
		}
		else if(fFlightTime > MAX_FLIGHT_TIME)
		{
			Destroy(gameObject);
		}
	}

	void OnHitObject(RaycastHit kHit)
	{
		Hit = kHit;
		hitSomething = true;
		firstHitGameObject = kHit.collider.gameObject;

		BodyPartData pBodyPart = firstHitGameObject.GetComponent<BodyPartData>();

		if(GameManager.Instance.IsHumanObj(firstHitGameObject) && pBodyPart != null)
		{
			pBodyPart.EnemyGo.SendMessage("OnBulletBodyPartCollision", this);
		}
		else if(firstHitGameObject.CompareTag("BARREL"))
		{
			Explode(kHit.point);
		}
		else
		{
			AlertManager.Instance.CreateBulletCollisionAlert(this);
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// A shot barrel bursts: guards within the radius choke in its smoke, the rest hear it.
	/// </summary>
	void Explode(Vector3 kPos)
	{
		AlertManager.Instance.CreateExplosionAlert(kPos, EXPLOSION_HEARING_RADIUS);

		foreach(Enemy pEnemy in GameManager.Instance.Enemies)
		{
			if(pEnemy != null && (pEnemy.transform.position - kPos).magnitude <= EXPLOSION_RADIUS)
			{
				pEnemy.SendMessage("OnBarrellSmokeHit", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
