/*
 * Adds this game's music and ambient sound on top of AudioManager. Start initializes the base
 * pool, publishes Instance and finds GameManager through the "GameManagers" tag. While the game is
 * Playing, UpdateManager plays a random ambient variant of the current stage at intervals. The
 * other methods switch between in-game and interface music and lower or restore the music along
 * with the stage's ambient loop.
 */
using UnityEngine;

public class GameAudioManager : AudioManager {
    private GameManager gameManager;
    private float m_fTimeout;
    private float m_fAmbientsTimer;
	
    #region singleton
    public static GameAudioManager Instance = null;
	
    void Start() {
        // Initialize base
        base.Initialize();
        
        Instance = this;
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<GameManager>();
        m_fAmbientsTimer= TimeManager.Instance.MasterSource.TotalTime;
        // 15 plus a random 2 to 8 gives the next ambient one-shot an interval of 17 to 23 seconds
        // of master time.
        m_fTimeout = 15 + Random.Range(2f,8f);
    }

    #endregion
    public override void UpdateManager() {
        if( (gameManager.GameState == GameManager.GameStates.Playing) && (TimeManager.Instance.MasterSource.TotalTime - m_fAmbientsTimer > m_fTimeout)){
            m_fAmbientsTimer = TimeManager.Instance.MasterSource.TotalTime;
            m_fTimeout = 15 + Random.Range(2f,8f);
            // An iRange of 2 picks the suffix 0 or 1.
            PlaySoundRange(GameManager.CurrentStage.AmbientSoundRandom, 2);
        }
    }

    public void PlayIngameMusic(  ) {
        PlayMusic("music", 0.35f);
        PlayAmbientSound(GameManager.CurrentStage.AmbientSound, 0.8f);
    }

    public void PlayUIMusic() {
        PlayMusic("interface", 0.6f);
    }

    public void LowerMusicVolume() {
        SetMusicVolume(0.1f);
        // Pops and stops every ambient loop; ResetMusicVolume pushes a new one.
        StopAmbientSounds();
    }
    
    public void ResetMusicVolume() {
        // Restores the same volume that PlayIngameMusic uses.
        SetMusicVolume(0.35f);
        PlayAmbientSound(GameManager.CurrentStage.AmbientSound, 0.8f);
    }
}
