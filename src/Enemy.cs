/*
 * Runs one guard's AI as a finite state machine with states for patrol, suspicion, alert, being
 * hit, death, a short prediction replay and a do-nothing VOID state, plus a per-frame mover.
 * Update registers the state callbacks through OnStart on the first frame. After that, each frame
 * it reacts to a pending bullet near miss, runs the state machine, moves or turns the guard in
 * UpdateAI, and derives Velocity from the change in position. Messages such as OnAlert,
 * OnBulletBodyPartCollision, OnWaterHit and OnBarrellSmokeHit change states and add points through
 * GameManager. The state exec handlers choose m_pNextNode and the speed, and UpdateAI uses them to
 * move the guard. OnPrediciton saves a position and an animator recording that ResetPrediciton
 * later restores, so the two calls belong together.
 */
using UnityEngine;

public class Enemy : FiniteStateMachine 
{
	/// <summary>
	/// Seconds between the repeated spread alerts a dead body sends in OnDeadExec.
	/// </summary>
	const float DEAD_NOTICE_TIMEOUT = 3.0f;
	
	/// <summary>
	/// Seconds a suspicious guard waits after m_fAlarmTime before going back to NORMAL; NotifyAlert
	/// pushes m_fAlarmTime forward and so extends the wait.
	/// </summary>
	static float BLUE_MARK_DURATION = 5.0f;
	/// <summary>
	/// GetWayPointInRange only returns waypoints closer than this.
	/// </summary>
	static float MAX_WAYPOINT_DISTANCE = 20.0f;
	/// <summary>
	/// Throttles NotifyUnderVisual so that it raycasts at most once every 0.25 seconds.
	/// </summary>
	static float UNDER_VISUAL_TICK = 0.25f;
	/// <summary>
	/// Interval in OnAlertExec between stealth penalties and spread alerts.
	/// </summary>
	static float ALERTS_TICK = 0.2f;
	
    /// <summary>
    /// Values are cast to int for the state machine. VOID has empty callbacks and is used after
    /// OnReset or once the body is hidden in water.
    /// </summary>
    public enum States
    {
        VOID = -1,
        NORMAL,
        SUSPICIOUS,
        ALERT,
        HITTED,
        DEAD,
        PREDICTION
    }

    /// <summary>
    /// True only at exactly 0; Damage clamps lethal hits to 0.
    /// </summary>
    public bool IsDead
    {
        get { return Health == 0; }
    }
	
    public int Health = 100;
	/// <summary>
	/// Time suspicion last started or was refreshed; -1 means no timer is running.
	/// </summary>
	float m_fAlarmTime = -1.0f;
	
	public enum EnemyClass
	{
		SIMPLE,
		SOLDIER,
		BOSS_HARBOUR
	};
	
	public EnemyClass enemyClass;
	
	public GameObject enemyRadarPrefab;
	
	public bool IsBoss;
	public int currentstateDebug;
	GameManager gameManager;
	EnemyRadar enemyRadar;
	Transform headTransform;
	
	/// <summary>
	/// Set in the inspector. The normal speed is applied on spawn and in OnNormalEnter, the alert
	/// speed in OnAlertEnter.
	/// </summary>
	public float NORMAL_MOVEMENT_SPEED;
	public float ALERT_MOVEMENT_SPEED;
	
	/// <summary>
	/// Set by NotifyUnderVisual after about a second of continuous sight; once it is true, further
	/// sight checks return early.
	/// </summary>
	public bool isTagged = false;
	public bool WasTagged = false;
	
	public CapsuleCollider NearMissCollider;
	
	public WaypointRoot m_pWaypointsRoot;

    /// <summary>
    /// Node the guard walks towards. Null means it stands still, and in ALERT that counts as hidden
    /// (see IsHidden).
    /// </summary>
    WaypointNode m_pNextNode = null;
	/// <summary>
	/// Position of the last random waypoint, so that GetWayPointInRange does not pick the same one
	/// twice in a row.
	/// </summary>
	Vector3 m_pNextDestination = Vector3.zero;
    /// <summary>
    /// Node that the ragdoll is pushed towards on death; OnNormalExec copies it from the upcoming
    /// node.
    /// </summary>
    WaypointNode m_pFallingNode = null;
    /// <summary>
    /// Hiding node reached during ALERT; UpdateAI turns the guard to face its forward.
    /// </summary>
    WaypointNode m_pHidingNode = null;
    float m_fMovementSpeed;
	
	/// <summary>
	/// Per-node speed from CalculateSpeed; UpdateAI moves the guard by this value, not by
	/// m_fMovementSpeed.
	/// </summary>
	float m_fCalculatedMovementSpeed;
	
	float stateEnterTime = -1.0f;
	
	bool movementEnabled;
	bool predictioning = false;
	bool waterHitted = false;
	
	/// <summary>
	/// Time of the last near miss, or -1 if none. Update reacts 0.35 seconds later.
	/// </summary>
	float bulletNearMissTimer = -1.0f;
	
	/// <summary>
	/// Start time and length of the pause at a reached node; a wait amount of -1 means the guard is
	/// not waiting.
	/// </summary>
	float m_fWaitTimer = -1.0f;
	float m_fWaitAmount = -1.0f;
	
	GameObject[] m_aWayPoints;
	GameObject[] m_aAlarms;
	
	/// <summary>
	/// Sight bookkeeping for NotifyUnderVisual: the last check time, the start of the current
	/// sighting streak and the last time the player was seen.
	/// </summary>
	float underVisualTick = -1;
	float underVisualTimer = -1;
	float lastUnderVisualTimer = -1;

	/// <summary>
	/// ID of the alert that made this guard suspicious, so that the same alert does not also
	/// escalate it in OnAlert; -1 means none.
	/// </summary>
	int m_iSuspicousID = -1;
    public Vector3 SuspiciousPos;
	Vector3 alertPos;
    float m_fOldMovSpeed;
    /// <summary>
    /// Reference time for escalating from SUSPICIOUS to ALERT after 6 seconds; -1 means not
    /// running.
    /// </summary>
    float m_fSuspiciousTimePassed = -1.0f;
    float m_fDeadTimer;
	float hitTimer;
	
	bool m_bAddedForce = false;
    bool m_bInitialized = false;
	bool m_bGavePoints = false;
	EnemyAnimatorController enemyAnimatorController;
	Animator enemyAnimator;
	
	/// <summary>
	/// prevPos holds last frame's position, and Update derives velocity from the difference.
	/// </summary>
	Vector3 prevPos;
	Vector3 velocity;
	float m_fAlertsTimer;
	/// <summary>
	/// Highest alert priority handled since OnNormalEnter; only higher priorities change state.
	/// </summary>
	int m_alertPriority;
	float waterSplashTimer = 0.0f;
	
	
	public Vector3 Velocity
	{
		get 
		{
			return velocity;
		}
		
		set
		{
			velocity = value;
		}
	}
	
	/// <summary>
	/// Uses the same condition as UpdateAI's moving branch, so it reports 0 while the guard is
	/// waiting, dead, disabled, hidden or stopped.
	/// </summary>
	public float GetMovementSpeed()
	{
		if(movementEnabled && !IsDead && m_fWaitAmount <= 0 && m_pNextNode != null && m_fMovementSpeed > 0)
		{
			return m_fCalculatedMovementSpeed;
		}
		
		return 0.0f;
	}
	
	
	public void SetWaypointRoot(WaypointRoot pRoot) 
	{ 
		m_pWaypointsRoot = pRoot;
	}
	
	
	public WaypointRoot GetWaypointRoot() 
	{
		return m_pWaypointsRoot;
	}

	
	
	public bool Predictioning { get { return predictioning; } }
	public bool Initialized { get { return m_bInitialized; } }
	
	/// <summary>
	/// A falling node only counts within 15 units of the guard.
	/// </summary>
	public bool HasFallingNode()
	{
		return m_pFallingNode != null && Vector3.Distance(this.transform.position, m_pFallingNode.transform.position) < 15;
	}
     
	public void ForceFallingNode(WaypointNode node)
	{
		Debug.Log("**************************** ForceFallingNode " + node);
		m_pFallingNode = node;
	}
	
    /// <summary>
    /// Puts the guard on the root's start node and resets health and flags. Bosses return before
    /// the near-miss sizing, so their collider keeps its inspector radius.
    /// </summary>
    public void Spawn() 
    {
        if(m_pWaypointsRoot == null)
        {
            Debug.LogError("enemy has no waypoint root assigned");
            return;
        }
		
        WaypointNode pStartNode = m_pWaypointsRoot.GetStartNode();

        this.transform.position = pStartNode.transform.position;

        m_pNextNode = pStartNode;
		
        m_fMovementSpeed = NORMAL_MOVEMENT_SPEED;
		
		m_fCalculatedMovementSpeed = m_pNextNode.CalculateSpeed(m_fMovementSpeed);
		
        if(m_pNextNode == null)
        {
            Debug.LogError("ERROR: Spawn con m_pNextNode == null " + gameObject.name);
        }
		
		Health = 100;
		waterHitted = false;
		
		movementEnabled = true;
		predictioning = false;
		
		m_bGavePoints = false;
		
			
		if(IsBoss) return;
		
		gameManager = GameManager.Instance;
		
		// Harder difficulty gives a bigger near-miss radius: 0.5 on easy, 1 on medium, 2 on hard.
		// More shots then count as near misses, which make guards suspicious.
		if(gameManager.GameDifficulty == GameManager.Difficulty.EASY)
		{
			NearMissCollider.radius = LITTLE_SIZE;
		}
		else if(gameManager.GameDifficulty == GameManager.Difficulty.MEDIUM)
		{
			NearMissCollider.radius = NORMAL_SIZE;
		}
		else if(gameManager.GameDifficulty == GameManager.Difficulty.HARD)
		{
			NearMissCollider.radius = BIG_SIZE;
		}
    }
	
	static readonly float LITTLE_SIZE = 0.5f;
	static readonly float NORMAL_SIZE = 1f;
	static readonly float BIG_SIZE = 2f;
	
	/*GOTO TO NEXT WAYPOINT*/
    bool HasReachedNode()
    {
        if(m_pNextNode == null) 
        {
            return true;
        }

        // The 0.05 tolerance is reached because UpdateAI snaps onto the node once a step would
        // overshoot it.
        if(Vector3.Distance(m_pNextNode.transform.position, this.transform.position) < 0.05f)
        {
            return true;
        }

        return false;
    }
	
	/*GOTO SUSPICIOUS POS*/
	bool HasReachedPos()
	{
		// Returns true both when the guard is close and when it is more than 5 units away; for
		// example d = 6 gives true.
		float d = Vector3.Distance(SuspiciousPos, this.transform.position);
        if(d < 0.05f)
        {
            return true;
        }
		
		if(d > 5)
		{
			return true;
		}
		
		
        return false;
	}
	
	public bool IsHidden()
	{
		// Hidden means alerted with no node left to walk to, which OnAlertExec sets on reaching a
		// hiding node.
		return State == (int)States.ALERT && m_pNextNode == null;
	}
	
	void Awake()
	{
		m_bInitialized = false;
        enemyAnimatorController = GetComponent<EnemyAnimatorController>();
        enemyAnimator = GetComponent<Animator>();
        // Waypoints and alarms are collected once here, so objects tagged later are not seen.
        m_aWayPoints = GameObject.FindGameObjectsWithTag("WAYPOINT");
		m_aAlarms = GameObject.FindGameObjectsWithTag("ALARM");
		waterSplashTimer = 0;
		movementEnabled = true;
		
		predictioning = false;
		
		prevPos = this.transform.position;
		
		velocity = new Vector3();
		
		bulletNearMissTimer = -1;
	}
	
	/// <summary>
	/// Registers enter, exec and exit callbacks for every state and then starts in NORMAL. Update
	/// calls this on the first frame instead of running AI.
	/// </summary>
	public void OnStart()
	{
		gameManager = GameManager.Instance;
		
		fsmObject.AddState((int)States.VOID, VoidFun, VoidFun, VoidFun);
		fsmObject.AddState((int)States.NORMAL, OnNormalEnter, OnNormalExec, VoidFun);
		fsmObject.AddState((int)States.HITTED, OnHittedEnter, OnHittedExec, VoidFun);
		fsmObject.AddState((int)States.SUSPICIOUS, OnSuspiciousEnter, OnSuspiciousExec, VoidFun);
		fsmObject.AddState((int)States.ALERT, OnAlertEnter, OnAlertExec, VoidFun);
		fsmObject.AddState((int)States.DEAD, OnDeadEnter, OnDeadExec, VoidFun);
		fsmObject.AddState((int)States.PREDICTION, OnPredictionEnter, OnPredictionExec, VoidFun);
		State = (int)States.NORMAL;
		m_bInitialized = true;
		isTagged = false;
		WasTagged = false;
	}

	
	#region GAMEPLAY
    public void Damage(int iPercent)			// DAMAGE ENEMIES HEALTH BAR
	{
        // A hit that would take health to zero or below kills the guard. For example, Health 30
        // and Damage(35) give 0 and Die, while Health 100 and Damage(35) leave 65.
        if(Health - iPercent <= 0)
        {
            Debug.Log(gameObject.name + " DIE !!!");
            Health = 0;
            Die();
            return;
        }

        Health -= iPercent;

        Debug.Log(gameObject.name + " Health " + Health);
	}
	
	public bool IsWounded()
	{
		return Health < 100;
	}

    void Die()
    {
        // The guard prevents counting the same kill twice if Die is reached again while already
        // DEAD.
        if(State != (int)States.DEAD)
        {
			if(!IsBoss)
				gameManager.KilledEnemies++;
			else
			{
				gameManager.BossKilled = true;
				gameManager.BossKilledTime = TimeManager.Instance.MasterSource.TotalTime;
			}
				
            State = (int)States.DEAD;
		}
	}
	
	// respawn enemy sets health back to 100
	public void Respawn()
	{
		// Restores health only; the state, flags and position stay as they are.
		Health = 100;
	}
	
	/*ALERT SYSTEM*/
	
	GameObject GetWayPointInRange()
	{
		int arraylength = m_aWayPoints.Length;

		// Keeps drawing random waypoints until one is within MAX_WAYPOINT_DISTANCE and differs
		// from the previous pick, then remembers it.
		while(true)
		{
			int r = UnityEngine.Random.Range(0, arraylength);
			var go = m_aWayPoints[r];

			if(m_pNextDestination ==  go.transform.position)
			{
				continue;
			}

			if(Vector3.Distance(this.transform.position, go.transform.position) < MAX_WAYPOINT_DISTANCE)
			{
				m_pNextDestination = m_aWayPoints[r].transform.position;
				return m_aWayPoints[r];
			}
		}
	}
	
	
	Vector3 FindNearestAlarmPosition()
	{
		int arraylength = m_aAlarms.Length;
		Vector3 pos = Vector3.zero;
		// Starts at 999, so alarms farther away are ignored, and Vector3.zero is returned when no
		// alarm qualifies.
		float dist = 999;
		
		for(int i = 0; i < arraylength; i++)
		{
			if(m_aAlarms[i] == null) continue;
			
			float d = Vector3.Distance(m_aAlarms[i].transform.position, this.transform.position);
			
			if(d < dist)
			{
				dist = d;
				pos = m_aAlarms[i].transform.position;
			}
			
		}
		
		return pos;
	}
	#endregion
	
	#region ENVIROMENTAL
	void OnBarrellSmokeHit()
	{
		if(!IsDead)
		{
			// The bonus is scaled by the combo; for example, a combo of 3 pays three times
			// NO_TRACE_KILL_POINTS.
			gameManager.CurrentPoints += GameManager.NO_TRACE_KILL_POINTS * gameManager.ComboCounter;
			if(gameManager.gameHUD.gameObject.activeSelf) gameManager.gameHUD.ShowBonusText(LocalizationsManager.Instance.GetString("{leave_no_trace}") + " +" + GameManager.NO_TRACE_KILL_POINTS * gameManager.ComboCounter);
			enemyAnimatorController.OnBarrelSmokeHit();
			Die();
		}
	}
	
	void OnWaterSplash(float time)
	{
		// Plays the splash sound at most once a second per guard.
		if((time - waterSplashTimer) > 1)
		{
			waterSplashTimer = time;
			Debug.Log(gameObject.name + " SPLASH WATER");
			GameAudioManager.Instance.PlaySound("splash");
		}
	}
	
	void OnWaterHit() //hided_body
	{
		// Bodies hidden outside the Playing state give no points and keep their state.
		if(gameManager.GameState != GameManager.GameStates.Playing) return;
		
		// Bodies of alerted guards earn no hide bonus, and waterHitted pays at most once.
		if(PrevState != (int)States.ALERT && !waterHitted)
		{
			int points = GameManager.HIDE_BODY_POINTS * gameManager.ComboCounter;
			gameManager.CurrentPoints += points;
			waterHitted = true;
			
			if(gameManager.gameHUD.gameObject.activeSelf)
			{
				gameManager.gameHUD.ShowHiddenBodyFlyer();
				gameManager.gameHUD.ShowBonusText("+" + points);
				
				gameManager.IncreaseCombo();
			}
			Player.Stealth += 3;
		}
		
		// Stops all state logic for the hidden body.
		State = (int)States.VOID;
	}
	#endregion
	void Update()
	{
		if(!m_bInitialized)
		{
			OnStart();
			return;
		}
		
		if(TimeManager.Instance.MasterSource.IsPaused) return;
			
		if(gameManager.GameState != GameManager.GameStates.Slideshow && gameManager.GameState != GameManager.GameStates.Playing) return;
		
		// Read every frame, so NotifyUnderVisual and GetHeadTransform follow the animated head.
		headTransform = enemyAnimator.GetBoneTransform(HumanBodyBones.Head);
		
		// A near miss is handled 0.35 seconds after it happens. A NORMAL guard becomes suspicious
		// of a point 5 units ahead of it, and a guard that has been SUSPICIOUS for over a second
		// turns to ALERT.
		if(bulletNearMissTimer > 0 && !IsBoss && TimeManager.Instance.MasterSource.TotalTime - bulletNearMissTimer > 0.35f)
		{
			bulletNearMissTimer = -1;
			
			if(this.State != (int)States.DEAD && this.State != (int)States.ALERT)
			{
				Debug.Log("*** *** *** OnBulletNearMiss *** *** ***");
				float t = TimeManager.Instance.MasterSource.TotalTime;
				
				if(this.State == (int)States.NORMAL && !IsDead)
				{
					SuspiciousPos = this.transform.position + this.transform.forward * 5;
					this.State = (int)States.SUSPICIOUS;
					// Clearing the ID lets any later alert escalate this guard in OnAlert.
					m_iSuspicousID = -1;
				}else if(this.State == (int)States.SUSPICIOUS && !IsDead &&  t - stateEnterTime > 1.0f)
				{
					this.State = (int)States.ALERT;
				}
			}
			
		}
		
		fsmObject.Update();
		UpdateAI();
		
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Per-frame velocity; OnPrediciton uses it to push the guard ahead.
		Velocity = (this.transform.position - prevPos) / dt;
		
		prevPos = this.transform.position;
	}
	
	void UpdateAI()
	{
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		// During prediction, OnPredictionExec moves the guard instead.
		if(predictioning) return;
		
		if(IsBoss) return;
		
		if(movementEnabled && !IsDead && m_fWaitAmount <= 0 && m_pNextNode != null && m_fMovementSpeed > 0)
        {

			Vector3 dir = m_pNextNode.transform.position - this.transform.position;

			Vector3 flatDir = dir;
			flatDir.y = 0;
			flatDir.Normalize();

			dir.Normalize();
			// Vector3.Angle has no sign, so the y of the cross product picks left or right. For
			// flatDir = (-1,0,0) the angle is 90 and cross.y is -1, giving -90, which faces -x.
			float angleBetweenVectors = Vector3.Angle(Vector3.forward, flatDir);
			if(Vector3.Cross(Vector3.forward,flatDir).y < 0){
				angleBetweenVectors =  -angleBetweenVectors;
			}
			Quaternion rotation =  Quaternion.AngleAxis(angleBetweenVectors,  Vector3.up);
			
			Vector3 newPos = this.transform.position + dir * m_fCalculatedMovementSpeed * dt * GameManager.BulletTimeCoeff * enemyAnimatorController.EnemySpeedForAnimation; //anim controller multipliers (ex. 1.5 for attacking, 1 normal, 0.25 for crawling)
			
			// If the step passed the node, the direction to the node flips and the dot product
			// goes negative, so the guard lands exactly on the node.
			if(Vector3.Dot((m_pNextNode.transform.position - newPos).normalized, dir) < 0) //clamp to target
			{
				newPos = m_pNextNode.transform.position;
			}
			
			this.transform.position = newPos;
			// Turns at up to 360 degrees per second.
			this.transform.rotation = Quaternion.RotateTowards (this.transform.rotation, rotation, dt * 360);
        }else if(State == (int)States.SUSPICIOUS && !IsDead)
		{
			Vector3 dir = SuspiciousPos - this.transform.position;
			
			Vector3 flatDir = dir;
			flatDir.y = 0;
			flatDir.Normalize();

			dir.Normalize();
			float angleBetweenVectors = Vector3.Angle(Vector3.forward, flatDir);
			if(Vector3.Cross(Vector3.forward,flatDir).y < 0){
				angleBetweenVectors =  -angleBetweenVectors;
			}
			Quaternion rotation =  Quaternion.AngleAxis(angleBetweenVectors,  Vector3.up);
			
			this.transform.rotation = Quaternion.RotateTowards (this.transform.rotation, rotation, dt * 360 * (gameManager.BulletTimeOn ? GameManager.BulletTimeCoeff : 1f));
		}else if(State == (int)States.ALERT && !IsDead && m_pHidingNode != null)
		{
			Vector3 dir = m_pHidingNode.GetNodeTransform().forward;
			Vector3 flatDir = dir;
			flatDir.y = 0;
			flatDir.Normalize();

			dir.Normalize();
			float angleBetweenVectors = Vector3.Angle(Vector3.forward, flatDir);
			if(Vector3.Cross(Vector3.forward,flatDir).y < 0){
				angleBetweenVectors =  -angleBetweenVectors;
			}
			Quaternion rotation =  Quaternion.AngleAxis(angleBetweenVectors,  Vector3.up);
			
			this.transform.rotation =  Quaternion.RotateTowards (this.transform.rotation, rotation, dt * 360 * (gameManager.BulletTimeOn ? GameManager.BulletTimeCoeff : 1f));
		}
	}
	
	void NotifyAlert(Enemy pCaller)
	{
		if(IsDead) return;
		if(IsBoss) return;
		
		// Only reacts to callers that are alerted, dead or hit. A NORMAL guard becomes suspicious
		// of the caller's position, and a SUSPICIOUS guard restarts m_fAlarmTime, which delays its
		// return to NORMAL.
		if(pCaller.State == (int)States.ALERT || pCaller.State == (int)States.DEAD || pCaller.State == (int)States.HITTED)
		{
			if(State == (int)States.NORMAL)
			{
				SuspiciousPos = pCaller.transform.position;
				State = (int)States.SUSPICIOUS;
			}else if(State == (int)States.SUSPICIOUS)
			{
				m_fAlarmTime = TimeManager.Instance.MasterSource.TotalTime;
			}
		}

	}
	
	void NotifyNearEnemies()
	{
		AlertManager.Instance.CreateEnemySpreadAlert( gameObject );
	}
	
	/// <summary>
	/// Tags the player after steady sight. With checks at t=10, 10.3, 10.6 and so on, the streak
	/// starts at 10.3 and isTagged is set at 11.4 because 11.4 - 10.3 &gt; 1. A gap of a second or
	/// more between visible checks restarts the streak, while occluded checks leave the timers
	/// alone.
	/// </summary>
	public void NotifyUnderVisual(float time)
	{
		if(isTagged) return;
		
		if(time - underVisualTick > UNDER_VISUAL_TICK)
		{
			underVisualTick = time;
		
			bool bOccluded = false;
			
			Vector3  rayStart = headTransform.position;
	        Vector3  rayEnd = gameManager.thePlayer.transform.position;
	        Vector3  rayDir = rayEnd - rayStart;
			float dist = rayDir.magnitude;
			rayDir.Normalize();
			
			// The ray reaches 1.25 times the distance to the player.
			RaycastHit[] rayHits = Physics.RaycastAll(rayStart, rayDir, dist * 1.25f, ~((1<<LayerMask.NameToLayer("Ignore Raycast")) | (1<<LayerMask.NameToLayer("BulletMiss"))));
	            //excluding the layers the ray must not hit
			
			int length = rayHits.Length;
			float hitDistance = -1;
			
			for(int i = 0; i < length; i++)
			{
				RaycastHit rayHit = rayHits[i];
				
				//skip penetrating objects
				if(gameManager.IsPenetratingObj(rayHit.collider.gameObject)) continue;
				
				// Only the nearest non-penetrating hit decides the result. HUMAN hits set bOccluded
				// only while no other hit is known and do not shorten hitDistance, so bodies behind
				// them still decide, in whatever order the hits come.
				if(rayHit.distance < hitDistance || hitDistance < 0)
				{
					if(hitDistance < 0) bOccluded = true;

					if(rayHit.collider.gameObject.CompareTag("HUMAN")) continue;
	
					hitDistance = rayHit.distance;
	
					bOccluded = !rayHit.collider.gameObject.CompareTag("Player");
				}
			}
			
			// Occluded checks leave lastUnderVisualTimer unchanged, so one blocked check less than
			// a second after a visible one does not break the streak.
			if(!bOccluded)
			{
				if(lastUnderVisualTimer > 0 && (time - lastUnderVisualTimer) < 1)
				{
					if(underVisualTimer < 0)
					{
						underVisualTimer = time;
					}
					else
					{
						if(time - underVisualTimer > 1.0f)
						{
							isTagged = true;
						}
					}
				}else
				{
					underVisualTimer = -1;
				}
				
				lastUnderVisualTimer = time;
			}
			
		}
	}
	
	void Start()
	{
		// The radar is a separate instantiated object that is linked back to this guard.
		base.Start();
		if(enemyRadarPrefab != null)
		{
			var enemyRadarGo = Instantiate(enemyRadarPrefab) as GameObject;
			enemyRadar = enemyRadarGo.GetComponent<EnemyRadar>();
			enemyRadar.SetEnemy(this);
		}
	}
	
    void OnReset()
	{
		State = (int)States.VOID;
	}
	
	public void OnBulletNearMiss(float time)
	{
		// Only records the time; Update handles the reaction after a delay.
		bulletNearMissTimer = time;
	}
	
	/// <summary>
	/// A SUSPICIOUS guard escalates on a different alert once it has been suspicious for over 0.65
	/// seconds. Separately, only an alert with a higher priority than any seen since NORMAL acts.
	/// For example, a priority 2 alert makes a NORMAL guard suspicious and stores its ID, and the
	/// same alert repeated then does nothing.
	/// </summary>
	void OnAlert(AlertManager.AlertInfo alertInfo)
	{
		if(State == (int)States.DEAD || State == (int)States.ALERT)
		{
			return;
		}
		
		if(IsBoss) return;
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		
		if(alertInfo.ID != m_iSuspicousID && State == (int)States.SUSPICIOUS && !IsDead && t - stateEnterTime > 0.65f && gameManager.CanChangeToAlertState() && !IsBoss)
		{
			alertPos = alertInfo.pos;
			State = (int)States.ALERT;
			m_iSuspicousID = -1;
		}
		
		
		if(m_alertPriority < alertInfo.priority)
		{
			m_alertPriority = alertInfo.priority;
			
			if(State == (int)States.NORMAL && !IsDead && !IsBoss)
			{
				SuspiciousPos = alertInfo.pos;
				State = (int)States.SUSPICIOUS;
				m_iSuspicousID = alertInfo.ID;
			}else if(State == (int)States.SUSPICIOUS && !IsDead && gameManager.CanChangeToAlertState() && !IsBoss)
			{
				State = (int)States.ALERT;
			}
		}
	}

	void OnBulletBodyPartCollision(Bullet pBullet )
	{
		GameObject impactTarget = pBullet.Hit.transform.gameObject;
		
		// Accuracy rises even when the body is already dead.
		Player.Accuracy+=3;
		
		if(!IsDead)
		{
			GameHUD gameHUD = gameManager.gameHUD;
			
			// m_bGavePoints stops the body-kill bonus below from paying again after a headshot.
			if(pBullet.IsHeadShot) 				//CHECK IF PLAYER HIT A HEADSHOT
			{
				m_bGavePoints = true;
				
				if(gameManager.gameHUD.gameObject.activeSelf)
				{
					gameHUD.ShowHeadshotFlyer();	
				}
				
				GameAudioManager.Instance.PlaySound("headshot_impact");
				
				if(IsBoss)
				{
					gameManager.CurrentPoints += GameManager.BOSS_HEADSHOT_KILL_POINTS * gameManager.ComboCounter;	
					if(gameManager.gameHUD.gameObject.activeSelf)
					{
						gameHUD.ShowBonusText(LocalizationsManager.Instance.GetString("{hand_of_justice}") + " +" + GameManager.BOSS_HEADSHOT_KILL_POINTS * gameManager.ComboCounter);	
					}
				}else
				{
					int points = GameManager.HEADSHOT_KILL_POINTS * gameManager.ComboCounter;
					gameManager.CurrentPoints += points;
					
					if(gameManager.gameHUD.gameObject.activeSelf)
					{
						gameHUD.ShowBonusText("+" + points);
						gameManager.IncreaseCombo();
					}
				}
			}
			
			// A head hit always kills, since Health never exceeds 100. With a weapon Damage of 1,
			// a soldier takes 35 per body hit and dies on the third (100, 65, 30, 0), while others
			// take 50 per chest hit and die on the second.
			if(enemyClass == EnemyClass.SOLDIER) //CHECK HEALTH TYPE
			{
				if(impactTarget.name.Equals("head"))
				{
					Damage(100);
				}else if(impactTarget.name.StartsWith("leg"))
				{
					Damage((int)(35*GameManager.CurrentWeapon.Damage));
				}else
				{
					Damage((int)(35*GameManager.CurrentWeapon.Damage)); //CHEST
				}
			
			}else
			{
				if(impactTarget.name.Equals("head"))
				{
					Damage(100);
				}else if(impactTarget.name.StartsWith("leg"))
				{
					Damage((int)(35*GameManager.CurrentWeapon.Damage));
				}else
				{
					Damage((int)(50*GameManager.CurrentWeapon.Damage)); //CHEST
				}
			}
			
			// The hit alert is raised before kill points are settled.
			AlertManager.Instance.CreateEnemyHitAlert(pBullet, gameObject);
			
			if(IsDead && !m_bGavePoints)
			{
				m_bGavePoints = true;
				int points = GameManager.BODY_KILL_POINTS * gameManager.ComboCounter;
				if(IsBoss)
				{
					points = GameManager.BOSS_KILL_POINTS * gameManager.ComboCounter;
				}
				
				gameManager.CurrentPoints += points;
				
				if(gameManager.gameHUD.gameObject.activeSelf)
				{
					gameManager.gameHUD.ShowBonusText("+" + points);
				}
			}
		}
		enemyAnimatorController.OnHit(pBullet); //HIT ANIMATION
		
		Debug.Log("*** OnBulletBodyPartCollision impactTarget " + impactTarget.name + " impactTargetPosition= " + impactTarget.transform.position + " enemyPos= " + transform.position);
		
	GameAudioManager.Instance.PlaySoundRange("soldier_hit", 5);
	// Dead guards stay DEAD, as set by Die.
	if(!IsDead) State = (int)States.HITTED; //SET STATE TO HITTED
	}

	void OnPredictionHit()
	{
		State = (int)States.PREDICTION;
	}

    /*NORMAL - Basic behaviour Going from 1 waypoint to another*/
    void VoidFun(FiniteStateMachine.FSMObject pSelf, float fTime) { }
    /// <summary>
    /// Resetting the priority lets any new alert make the guard suspicious again.
    /// </summary>
    void OnNormalEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
        Debug.Log(gameObject.name + " OnNormalEnter ");
		stateEnterTime = fTime;
		m_alertPriority = 0;

		m_fMovementSpeed = NORMAL_MOVEMENT_SPEED;
        
    }
    void OnNormalExec(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		// While paused at a node the computed speed is zeroed, so UpdateAI and GetMovementSpeed
		// both stop.
		if(m_fWaitAmount > 0 && TimeManager.Instance.MasterSource.TotalTime - m_fWaitTimer < m_fWaitAmount)
		{
			m_fCalculatedMovementSpeed = 0;
			return;
		}

        bool bSwithToNode = false;

        // A finished wait clears the wait amount and advances to the next node.
        if(m_fWaitAmount > 0)
        {
            m_fWaitAmount = -1;
            bSwithToNode = true;
        }
        else if(m_pNextNode != null && HasReachedNode())
        {
            // Uses the node's wait time; a value of zero or less skips the pause and advances at
            // once.
            m_fWaitAmount = m_pNextNode.GetWaitTime();
            m_fWaitTimer = TimeManager.Instance.MasterSource.TotalTime;
            if(m_fWaitAmount <= 0)
            {
                bSwithToNode = true;
            }
        }
		
		if(bSwithToNode)
		{
			// Speed is computed from the node being left before moving on to the next node.
			m_fCalculatedMovementSpeed = m_pNextNode.CalculateSpeed(m_fMovementSpeed);
			m_pNextNode = m_pNextNode.GetValidNode();
		}
		
		if(m_pNextNode != null)
		{
			// Keeps the falling node matched to the upcoming node, for HasFallingNode and the
			// death push.
			m_pFallingNode = m_pNextNode.FallingNode;
		}

    }
	
	
	/* HITTED */
    void OnHittedEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
    	stateEnterTime = fTime;
        Debug.Log(gameObject.name + " OnHittedEnter ");
    	NotifyNearEnemies();
		
		// The old speed is restored once the 2 second hit reaction ends.
		m_fOldMovSpeed = m_fMovementSpeed;
    	m_fMovementSpeed = 0;
		
		hitTimer = fTime;
    }
	
    void OnHittedExec(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
    	// After 2 seconds a hit boss goes back to patrolling, while other guards turn to ALERT.
    	if(!IsDead && fTime - hitTimer > 2)
		{
			m_fMovementSpeed = m_fOldMovSpeed;
			
			if(IsBoss)
			{
				State = (int)States.NORMAL;
			}else
			{
				State = (int)States.ALERT;
			}
		}
    }
	
    /*SUSPICIOUS*/
    void OnSuspiciousEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		stateEnterTime = fTime;
		
		Debug.Log(gameObject.name + " OnSuspiciousEnter ");
		
		GameAudioManager.Instance.PlaySoundRange("grunt_suspicious", 3);
		
		m_fAlarmTime = TimeManager.Instance.MasterSource.TotalTime;
		
		m_fOldMovSpeed = m_fMovementSpeed;
		
		Player.NumSuspicious++;
		
		// Starts the escalation countdown only if none is running, 2 seconds later while the
		// camera is in slideshow. For example, entering at t=10 in slideshow makes ALERT possible
		// after t=18.
		if(m_fSuspiciousTimePassed < 0) m_fSuspiciousTimePassed = TimeManager.Instance.MasterSource.TotalTime + (gameManager.gameCameraController.State == (int)GameCameraController.States.SlideShow ? 2.0f : 0.0f);
    }
    void OnSuspiciousExec(FiniteStateMachine.FSMObject pSelf, float fTime)
    {	
		// Suspicious guards stand still and only turn.
		m_fMovementSpeed = 0;
		
		// The 6 second escalation is checked before the 5 second calm-down, so it can only win if
		// NotifyAlert refreshed the alarm time. Entering at t=10 with a refresh at t=14 gives
		// ALERT at about t=16.1.
		if(m_fSuspiciousTimePassed > 0 && TimeManager.Instance.MasterSource.TotalTime - m_fSuspiciousTimePassed> 6 )
		{
			m_fSuspiciousTimePassed = -1;
			State = (int)States.ALERT;
			return;
		}
		
		if(m_fAlarmTime > 0 && TimeManager.Instance.MasterSource.TotalTime - m_fAlarmTime > BLUE_MARK_DURATION )
		{
			m_fAlarmTime = -1;
			m_fSuspiciousTimePassed = -1;
            
			m_fMovementSpeed = m_fOldMovSpeed;
			
			State = (int)States.NORMAL;
			return;
		}
		
    }
	
    /*ALERT*/
    void OnAlertEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		stateEnterTime = fTime;
		Debug.Log(gameObject.name + " OnAlertEnter ");
		GameAudioManager.Instance.PlaySound("alertSound");
		// Matched by EndAlert in OnDeadEnter.
		gameManager.StartAlert(this);
		
		Player.Stealth -= 4;

		m_fAlarmTime = TimeManager.Instance.MasterSource.TotalTime;

		m_fMovementSpeed = ALERT_MOVEMENT_SPEED;
		
		Player.NumAlerts++;
		m_fAlertsTimer = TimeManager.Instance.MasterSource.TotalTime;
		
		// Recomputes the per-node speed with the alert speed so the guard runs at once.
		if(m_pNextNode != null)
		{
			m_fCalculatedMovementSpeed = m_pNextNode.CalculateSpeed(m_fMovementSpeed);
		}
    }
    void OnAlertExec(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		gameManager.gameHUD.AlertEffect.SetActive(true);
		
		// Every 0.2 seconds, lowers stealth by 0.4 and spreads the alert, which is about 2 stealth
		// per second.
		if(TimeManager.Instance.MasterSource.TotalTime - m_fAlertsTimer > ALERTS_TICK)
		{
			Player.Stealth -= 0.4f;
			
			Player.NumAlerts++;
			
			m_fAlertsTimer = TimeManager.Instance.MasterSource.TotalTime;
			NotifyNearEnemies();
		}

        if(m_pNextNode != null && HasReachedNode())
		{
            // Stops on a hiding node. The null next node makes IsHidden true and starts the facing
            // turn in UpdateAI.
            if(m_pNextNode.IsHidingNode)   //Check if the current node is hiding node
			{
				m_pHidingNode = m_pNextNode;
				m_pNextNode = null;
				return;
			}
			
			m_fCalculatedMovementSpeed = m_pNextNode.CalculateSpeed(m_fMovementSpeed);
			// Otherwise follows the node's hiding chain.
			m_pNextNode = m_pNextNode.GetHidingNode();
        }
    }

    /*ENEMIES DIE*/
    void OnDeadEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		PlayerData.TotalEnemiesKilled++;
		// Weapon 2 unlocks at the 35th kill; the kill count is saved on every death.
		if(!PlayerData.IsWeaponUnlocked(2) &&
		   PlayerData.TotalEnemiesKilled >= 35)
		{
			PlayerData.weaponsUnlocked[2] = 1;
		}
		
		PlayerData.Save();
		
		stateEnterTime = fTime;
		gameManager.EndAlert(this);	
        Debug.Log(gameObject.name + " OnDeadEnter ");
        m_fMovementSpeed = 0;
        Health = 0;
        
		m_fDeadTimer = TimeManager.Instance.MasterSource.TotalTime;
		
		m_bAddedForce = false;
		
		NotifyNearEnemies();
		
        // Reparents the body under the level root.
        transform.parent = LevelRoot.Instance.transform;
    }
    void OnDeadExec(FiniteStateMachine.FSMObject pSelf, float fTime)
    {
		// A dead body keeps alerting nearby guards every 3 seconds.
		if(TimeManager.Instance.MasterSource.TotalTime - m_fDeadTimer > DEAD_NOTICE_TIMEOUT )
		{
			NotifyNearEnemies();
			m_fDeadTimer = TimeManager.Instance.MasterSource.TotalTime;
		}
		
        if(m_pFallingNode == null) return;
		
        // The ragdoll push is applied once. Each rigidbody gets 20 times the vector to the falling
        // node, so farther nodes push harder.
        if(!m_bAddedForce && m_pFallingNode != null)
        {
            Debug.Log("FALLINGNODE FORCE m_pFallingNode " + m_pFallingNode);
			
            m_bAddedForce = true;
            Rigidbody[] rigidRagDoll = GetComponentsInChildren<Rigidbody>();
            int len = rigidRagDoll.Length;
            
			for(int i = 0; i < len; i++)
            {
                rigidRagDoll[i].AddForce((m_pFallingNode.transform.position - this.transform.position) * 20);
            }
        }
    }
	/// <summary>
	/// Steps the guard ahead by dt to preview it. It records the animator, advances it, and moves
	/// the guard by Velocity times dt. For a boss the vehicle animation is moved forward and frozen
	/// instead; for example, normalized time 0.4, speed 1, dt 0.5 and length 5 give 0.5, clamped to
	/// 0..1.
	/// </summary>
	public void OnPrediciton(float dt)
	{
		Debug.Log(gameObject.name + " OnPrediciton Velocity " + Velocity);
		
		if(IsBoss)
		{
			Velocity = new Vector3();
			
			GameObject vehicle = gameManager.BossVehicleGo;
			if(vehicle != null)
			{
				Animation anim = gameManager.BossVehicleAnim;

                predictionBossVehicleNormalizedTime = anim[anim.clip.name].normalizedTime;
				float normalizedTime = Mathf.Clamp01(predictionBossVehicleNormalizedTime + anim[anim.clip.name].speed * dt / anim[anim.clip.name].length);
                anim[anim.clip.name].normalizedTime = normalizedTime;
				anim.Sample();

                predictionBossVehicleSpeed = anim[anim.clip.name].speed;
                // Freezes the vehicle until ResetPrediciton restores its speed.
                anim[anim.clip.name].speed = 0;
			}
		}
		
		predictionVelocity = Velocity;
		predictionDt = dt;
		
		posBeforePrediction = this.transform.position;

		Animator animator = enemyAnimatorController.GetAnimator();

        animator.StartRecording(0);
		
		animator.Update(dt);
		
		this.transform.position += Velocity * dt;

		predictioning = true;
		movementEnabled = false;
        
	}

    float predictionBossVehicleNormalizedTime;
    float predictionBossVehicleSpeed;
    Vector3 posBeforePrediction;
    Vector3 predictionVelocity;
    float predictionDt = -1.0f;
	/// <summary>
	/// Undoes OnPrediciton. It re-enables movement, rewinds the animator to the start of the
	/// recording and puts the guard back at its saved position.
	/// </summary>
	public void ResetPrediciton()
	{
		Debug.Log(gameObject.name + " ResetPrediciton ");
		
		movementEnabled = true;
		predictioning = false;
		
		Animator animator = enemyAnimatorController.GetAnimator();
        animator.StopRecording();
        animator.StartPlayback();
        animator.playbackTime = animator.recorderStartTime;
        animator.StopPlayback();

		this.transform.position = posBeforePrediction;
		// Resetting prevPos stops the jump back from showing up as velocity.
		prevPos = transform.position;
		predictionDt = -1;
		
		if(IsBoss)
		{
			Velocity = new Vector3();
			
			GameObject vehicle = gameManager.BossVehicleGo;
			if(vehicle != null)
			{
				Animation anim = gameManager.BossVehicleAnim;
                anim[anim.clip.name].normalizedTime = predictionBossVehicleNormalizedTime;
                anim.Sample();
                anim[anim.clip.name].speed = predictionBossVehicleSpeed;
                
				// Puts the boss back at its parent's origin.
				this.transform.localPosition = new Vector3();

                prevPos = transform.position;
			}
		}
	}
	
	
	void OnPredictionEnter(FiniteStateMachine.FSMObject pSelf, float fTime)
	{
		Debug.Log(gameObject.name + " OnPredictionEnter ");
        
        predictioning = true;
		movementEnabled = false;
		
		stateEnterTime = fTime;
	}
	
	void OnPredictionExec(FiniteStateMachine.FSMObject pSelf, float fTime)
	{
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Non-boss guards keep drifting with the velocity captured in OnPrediciton.
		if(!IsBoss)
		this.transform.position += predictionVelocity * dt;
		
		// After 2 seconds the preview is rewound and the guard returns to NORMAL.
		if(fTime - stateEnterTime > 2)
		{
			ResetPrediciton();
			State = (int)States.NORMAL;
			return;
		}		
	}
	
	/// <summary>
	/// Stays null until Update has passed its pause and game-state checks at least once.
	/// </summary>
	public Transform GetHeadTransform()
	{
		return headTransform;
	}
}
