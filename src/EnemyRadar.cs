/*
 * Shows a world-space icon above an enemy's head each frame: an alert or suspicious marker or a
 * plain arrow, chosen from the enemy's state and the game difficulty. SetEnemy must supply the
 * enemy before the first Update, which runs Init lazily to find the scope and player cameras.
 * Update picks the icon, calls SetState only when it changes, then places and scales it against
 * whichever camera is active.
 */
using UnityEngine;

public class EnemyRadar : MonoBehaviour {

	public Sprite arrowIcon;
	public Sprite suspiciousIcon;
	public Sprite alertIcon;
	
	SpriteRenderer spriteRenderer;
	
	Enemy enemy;
	GameManager gameManager;
	
	enum IconState {
		DISABLED, ARROW, SUSPICIOUS, ALERT
	}
	
	IconState iconState;
	
	bool initialized;
	
	public void SetEnemy(Enemy _enemy) {
		enemy = _enemy;
	}
	
	/// <summary>
	/// DISABLED only turns the renderer off, while each of the other three states also swaps in its
	/// matching sprite.
	/// </summary>
	void SetState(IconState state) {
		iconState = state;
		
		spriteRenderer.enabled = (iconState == IconState.DISABLED) ? false : true;
		
		if(iconState == IconState.ARROW) {
			spriteRenderer.sprite = arrowIcon;
		} else if(iconState == IconState.SUSPICIOUS) {
			spriteRenderer.sprite = suspiciousIcon;
		} else if(iconState == IconState.ALERT) {
			spriteRenderer.sprite = alertIcon;
		}
	}
	
	void Init() {
		gameManager = GameManager.Instance;
		
		if (GameObject.FindGameObjectWithTag ("Player") != null) {
			scopeCamera_ = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().ScopeCamera;
		} else {
			scopeCamera_ = gameManager.thePlayer.ScopeCamera;
		}
		
		if (GameObject.FindGameObjectWithTag ("PlayerCamera") != null) {
			playerCamera_ = GameObject.FindGameObjectWithTag("PlayerCamera").camera;
		} else {
			playerCamera_ = gameManager.thePlayer.PlayerCamera;
		}
		
		playerCameraController_ = playerCamera_.GetComponent<PlayerCameraController>();
		
		normalFieldOfView_ = playerCamera_.fieldOfView;
		
		initialized = true;
	}
	
	Camera scopeCamera_;
	Camera playerCamera_;
	
	PlayerCameraController playerCameraController_;
	
	float normalFieldOfView_;
	
	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		SetState(IconState.DISABLED);
		
		initialized = false;
	}
	
	void Update () {
		if (initialized == false) {
			Init();
		}
		
		// Hide icon if enemy not visible
		bool hidden = false;
		
		if (!enemy.Initialized) {
			hidden = true;
		} else if (enemy.IsDead) {
			hidden = true;
		} else if(TimeManager.Instance.MasterSource.IsPaused) {
			hidden = true;
		} else if(enemy.GetHeadTransform() == null) {
			hidden = true;
		} else if(playerCameraController_.State == (int)PlayerCameraController.States.VoidState) {
			hidden = true;
		}
		
		bool inScope = scopeCamera_.gameObject.activeInHierarchy;
		Camera activeCamera = inScope ? scopeCamera_ : playerCamera_;
		
		IconState newIconState = IconState.DISABLED;
		
		if (hidden == false) {
			// Bosses never show alert or suspicious icons, and on HARD the arrow appears only for
			// tagged enemies, so a calm untagged enemy gets no icon.
			if (enemy.State == (int)Enemy.States.ALERT && !enemy.IsBoss) {
				newIconState = IconState.ALERT;
			} else if (enemy.State == (int)Enemy.States.SUSPICIOUS && !enemy.IsBoss) {
				newIconState = IconState.SUSPICIOUS;
			} else if (gameManager.GameDifficulty != GameManager.Difficulty.HARD || enemy.isTagged == true) {
				newIconState = IconState.ARROW;
			}
		}
		
		if (iconState != newIconState) {
			SetState(newIconState);
		}
		
		if (hidden == false) {
			// Configure the icon position in screen
			float currentRad = activeCamera.fieldOfView * 0.5f * Mathf.Deg2Rad;
			// This is a ratio of half-angle tangents: a 60° normal view and a 20° scope give
			// tan10°/tan30°, about 0.176/0.577 or 0.31, while an unzoomed camera gives 1; the
			// ratio both lifts and scales the icon.
			float arrowScale = Mathf.Tan(currentRad) / Mathf.Tan(normalFieldOfView_ * 0.5f * Mathf.Deg2Rad);
			transform.position = enemy.GetHeadTransform().position + (Vector3.up * (0.285f + arrowScale));
			
			Vector3 viewportPoint = activeCamera.WorldToViewportPoint(transform.position);
			
			// [30..150]
			float distToPlayerCameraScale = Mathf.Clamp01(Mathf.InverseLerp(30, 150, viewportPoint.z));
			
			// Depth 30 or less gives a factor of 0.5 and depth 150 or more gives 1.5; at depth 90
			// the factor is 1.0, so the scale is 3.5 times arrowScale.
			transform.localScale = 3.5f * arrowScale * Mathf.Lerp(0.5f, 1.5f, distToPlayerCameraScale) * Vector3.one;
			
			// Make enemy state icons bigger outside the scope
			if (!inScope) {
				transform.localScale *= (iconState == IconState.ARROW) ? 1.0f : 1.6f;
			}
			
			// Limit the icon position to the scope border
			if (inScope && iconState != IconState.ARROW) {
				// The viewport depth is kept so that ViewportToWorldPoint puts the clamped icon at
				// the same distance; with r at 0.135, an icon 0.27 from the centre is pulled in by
				// half, onto the circle's edge.
				Vector3 center = new Vector3(0.5f, 0.5f, viewportPoint.z);
				float r        = 0.135f;
				
				Vector3 newpos = viewportPoint - center;
				float distToCenter = newpos.magnitude;
				
				if (distToCenter > r) {
					newpos *= (r/distToCenter);
					transform.position = activeCamera.ViewportToWorldPoint(center + newpos);
				} else if (gameManager.GameDifficulty == GameManager.Difficulty.HARD &&
						   enemy.isTagged == false) {
					
					// On HARD, an untagged enemy whose alert or suspicious icon sits within 0.095
					// of the scope centre is reported through NotifyUnderVisual with the current
					// time, every frame it stays there.
					float alertIconThreshold = 0.095f;
					
					if (distToCenter < alertIconThreshold) {
						enemy.NotifyUnderVisual(TimeManager.Instance.MasterSource.TotalTime);
					}
				}
			}
		}
	}
}
