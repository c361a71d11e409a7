/*
 * Keeps the rain object in front of whichever camera is in use. It stays idle from Awake until
 * OnLevelStarted caches the main camera's first child and the player's scope camera, then each
 * frame places itself 5 units ahead and faces a point 20 units ahead.
 */
using UnityEngine;

public class RainController : MonoBehaviour
{
	public bool isActive;
	protected GameManager gameManager;
	protected GameAudioManager soundsManager;

	GameObject mainCamera;
	GameObject scopeCamera;

    void OnLevelStarted()
    {
        this.gameManager = GameManager.Instance;

        this.mainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(0).gameObject;
		
		if (GameObject.FindGameObjectWithTag("Player") != null)
		{
			// Uses the Player-tagged object when there is one, else the GameManager's player.
			this.scopeCamera = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().ScopeCamera.gameObject;
		}
		else
		{
			this.scopeCamera = this.gameManager.thePlayer.ScopeCamera.gameObject;
		}

		this.isActive = true;
    }

    void Awake()
    {
        this.isActive = false;
    }

	void Update()
	{
		if(!this.isActive)
		{
			return;
		}

		GameObject cameraObj;
		// When the main camera's child is inactive, the scope camera is followed.
		if(this.mainCamera.activeSelf)
		{
			cameraObj = this.mainCamera;
		}
		else
		{
			cameraObj = this.scopeCamera;
		}

		this.transform.position = cameraObj.transform.position + (cameraObj.transform.forward*5);
		this.transform.LookAt(cameraObj.transform.position + (cameraObj.transform.forward*20));
	}



}
