/*
 * Keeps a list of short-lived alerts (sounds and sights) and, once the level has started, delivers
 * each one to nearby living enemies that can perceive it. The Create methods stamp each alert with
 * an ID, start time, duration, radius and kind, and append it to the list. Update expires old
 * alerts and retests each remaining one about every 0.1 s. On each test it filters enemies by
 * distance, half-space and facing, then casts a ray for occlusion before sending OnAlert. Nothing
 * is delivered until OnLevelStarted runs, and OnReset drops every pending alert.
 */
using UnityEngine;
using System.Collections.Generic;
using VALSARIA;

public class AlertManager : MonoBehaviour
{
    public enum AlertCategory
    {
        VISUAL= 0,
        AUDITORY
    };

    public enum AlertPropagType
    {
        SPHERE= 0,
        SEMISPHERE
    };

    /// <summary>
    /// One pending alert. enemy is the source that raised it: it is never notified of its own
    /// alert, and its body parts do not block the line-of-sight ray.
    /// </summary>
    public class AlertInfo
    {
        public int ID;
        public AlertCategory alertCategory;
        public AlertPropagType alertPropagType;
        public int priority;
        public Vector3 pos;
        public float radiusSqr;
        public Vector3 normal;
        public float startTime;
        public float duration;
        public GameObject enemy;
		float ray_timer;
        public AlertInfo()
        {
			// The ray timer starts at creation time, so the first delivery check happens only once
			// RAY_TIMER has passed; a 0.25 s bullet alert is checked at about 0.1 s and 0.2 s.
			ray_timer = TimeManager.Instance.MasterSource.TotalTime;
        }
		public float RayTimer{
			get{ return ray_timer;}
			set{ ray_timer = value;}
		}
    }

    /// <summary>
    /// Shared by every AlertManager, so IDs keep increasing across resets.
    /// </summary>
    static int NUM_MESSAGES = 0;
	static float RAY_TIMER = 0.1f;

    public static AlertManager Instance;

    GameManager gameManager;

    bool started;

    List<AlertInfo> alertInfoList;

    void Start()
    {
        Instance = this;
        started = false;
        gameManager = GameManager.Instance;

        alertInfoList = new List<AlertInfo>();
    }

    void Update()
    {
        // Alerts can be queued before the level starts, but they are neither expired nor delivered
        // until OnLevelStarted.
        if(!started)
        {
            return;
        }

        Enemy[] enemies = gameManager.Enemies;

        float now = TimeManager.Instance.MasterSource.TotalTime;

        int numAlerts = alertInfoList.Count;
        // Walking backwards lets RemoveAt drop an expired alert without skipping the next one.
        for(int i = numAlerts-1; i >= 0; --i)
        {
            AlertInfo alertInfo = alertInfoList[i];

            if(now - alertInfo.startTime > alertInfo.duration)
            {
                alertInfoList.RemoveAt(i);
                continue;
            }
            bool incrRayTimer = true;
            // Throttles each alert to one perception pass per RAY_TIMER; between passes the alert
            // is skipped.
            float dt = now - alertInfo.RayTimer;
			if (dt > RAY_TIMER) {
				alertInfo.RayTimer = now;
				incrRayTimer = false;
			}
			if(incrRayTimer) continue;

            int numEnemies = enemies.Length;
            for(int j = 0; j < numEnemies; ++j)
            {
                Enemy kEnemy = enemies[j];
                if(kEnemy == null) continue;
                if(kEnemy.IsDead) continue;

                GameObject enemyGo = kEnemy.gameObject;
                if(enemyGo == alertInfo.enemy) continue;
                
                Vector3 kAux = enemyGo.transform.position - alertInfo.pos;
                // Comparing squared lengths avoids a square root, since radiusSqr already holds
                // radius*radius.
                if(kAux.sqrMagnitude <= alertInfo.radiusSqr)
                {
                    bool bFound = true;
                    if(alertInfo.alertPropagType == AlertPropagType.SEMISPHERE)
                    {
                        // kAux points from the alert to the enemy, so a negative dot with the hit
                        // normal means the enemy is behind the struck surface.
                        if(Vector3.Dot(kAux, alertInfo.normal) < 0.0f)
                        {
                            bFound = false; // chequeo perdido porque no esta en el semiespacio!!
                        }
                    }

                    // An enemy facing the source has a forward roughly opposite kAux, giving a
                    // negative dot; facing away or sideways (dot above -0.1) hides the event.
                    if(alertInfo.alertCategory == AlertCategory.VISUAL)
                    {
                        if(Vector3.Dot(kAux, enemyGo.transform.forward) > -0.1f) // no le ven el portavoz!
                        {
                            bFound = false;
                        }                        
                    }

                    if(bFound)
                    {
                        // The ray runs from just above the alert point to about chest height on
                        // the enemy, and its length is 25% more than that gap.
                        Vector3 kStart = alertInfo.pos + Vector3.up*0.25f;
                        Vector3 kDir = (enemyGo.transform.position + Vector3.up * 0.8f) - kStart;
                        
                        bool bBlocked = false;
                    
                        // Shift binds tighter than |, so the mask is every layer except Ignore
                        // Raycast and BulletMiss.
                        int layerMask = ~(1 << LayerMask.NameToLayer("Ignore Raycast") | 1 << LayerMask.NameToLayer("BulletMiss"));
                        RaycastHit[] hits = Physics.RaycastAll(kStart, kDir.normalized, kDir.magnitude * 1.25f, layerMask);
                        int numHits = hits.Length;
        
                        // Hits are visited in array order, and a hit counts only if it is nearer
                        // than every hit counted before it. Example: a wall at 3 then the target's
                        // body at 2 leaves bBlocked false; the body at 2 then a wall at 3 skips
                        // the wall.
                        float closestDist = -1.0f;
                        for(int k = 0; k < numHits; ++k)
                        {
                            bool shadow = false;
        
                            RaycastHit kHit = hits[k];
                            if(kHit.distance < closestDist || closestDist < 0.0f)
                            {
                                if(kHit.collider.gameObject.CompareTag("HUMAN"))
                                {
                                    BodyPartData data = kHit.collider.gameObject.GetComponent<BodyPartData>();
                                    if(data != null)
                                    {
                                        if(data.EnemyGo == enemyGo)
                                        {
                                            bBlocked = false;
                                        }
                                        else if(data.EnemyGo == alertInfo.enemy)
                                        {
                                            // The source's own body is a shadow: it neither blocks
                                            // the ray nor shortens closestDist.
                                            shadow = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any non-HUMAN collider blocks. A HUMAN part of a third enemy
                                    // leaves bBlocked as it was but still becomes the nearest hit.
                                    bBlocked = true;
                                }
        
                                if(!shadow)
                                {
                                    closestDist = kHit.distance;
                                }
                            }
                        }
        
                        if(!bBlocked)
                        {
                            // Enemies without an OnAlert handler are passed over. An enemy still
                            // in range may get the same alert again on each later pass.
                            enemyGo.SendMessage("OnAlert", alertInfo, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
    }

    void OnLevelStarted()
    {
        started = true;
    }

    /// <summary>
    /// Clears queued alerts but leaves started set.
    /// </summary>
    void OnReset()
    {
        alertInfoList = new List<AlertInfo>();
    }

	#region public methods

    public void CreateBulletCollisionAlert(Bullet bullet)
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.ID = ++NUM_MESSAGES;
		Debug.Log("### CreateBulletCollisionAlert "+alertInfo.ID);
        alertInfo.alertCategory = AlertCategory.AUDITORY;
        // Hits on WALL-tagged objects alert only the side the hit normal faces; other hits spread
        // in a full sphere of radius 10 (radiusSqr 100).
        alertInfo.alertPropagType = bullet.Hit.transform.gameObject.CompareTag("WALL") ? AlertPropagType.SEMISPHERE : AlertPropagType.SPHERE; 
        alertInfo.priority = 10;
        alertInfo.pos = bullet.Hit.point;
        alertInfo.radiusSqr = 10.0f * 10.0f;
        alertInfo.normal = bullet.Hit.normal;
        alertInfo.startTime = TimeManager.Instance.MasterSource.TotalTime;
        alertInfo.duration = 0.25f;

        alertInfoList.Add(alertInfo);
    }

    public void CreateExplosionAlert(Vector3 kPos, float fRadius)
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.ID = ++NUM_MESSAGES;
        alertInfo.alertCategory = AlertCategory.AUDITORY;
        // The normal is left zero, since sphere alerts never read it.
        alertInfo.alertPropagType = AlertPropagType.SPHERE; 
        alertInfo.priority = 40;
        alertInfo.pos = kPos;
        alertInfo.radiusSqr = fRadius * fRadius;
        alertInfo.startTime = TimeManager.Instance.MasterSource.TotalTime;
        alertInfo.duration = 2f; // que le cueste despertarse el resto

        alertInfoList.Add(alertInfo);
    }

    public void CreateEnemyHitAlert(Bullet bullet, GameObject enemy)
    {
        // The hit enemy becomes the source: it is skipped as a listener, and its body parts are
        // ignored by the occlusion ray.
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.ID = ++NUM_MESSAGES;
        alertInfo.alertCategory = AlertCategory.VISUAL;
        alertInfo.alertPropagType = AlertPropagType.SPHERE; 
        alertInfo.priority = 100;
        alertInfo.pos = bullet.Hit.point;
        alertInfo.radiusSqr = 5.0f * 5.0f;
        alertInfo.normal = bullet.Hit.normal;
        alertInfo.startTime = TimeManager.Instance.MasterSource.TotalTime;
        alertInfo.duration = 0.5f;
        alertInfo.enemy = enemy;

        alertInfoList.Add(alertInfo);
    }

    public void CreateEnemySpreadAlert(GameObject enemy)
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.ID = ++NUM_MESSAGES;
        alertInfo.alertCategory = AlertCategory.VISUAL;
        alertInfo.alertPropagType = AlertPropagType.SPHERE; 
        alertInfo.priority = 100;
        // Centred on the source enemy's head, reaching 12 units and lasting 2 s.
        alertInfo.pos = enemy.GetComponent<Enemy>().GetHeadTransform().position;
        alertInfo.radiusSqr = 12.0f * 12.0f;
        alertInfo.startTime = TimeManager.Instance.MasterSource.TotalTime;
        alertInfo.duration = 2f;
        alertInfo.enemy = enemy;

        alertInfoList.Add(alertInfo);
    }

	#endregion
}
