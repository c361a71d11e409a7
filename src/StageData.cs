using UnityEngine;

//stage data is used to store values used in the gameplay
//and also to save player progress
public class StageData
{
    public string StageName;
    /// <summary>
    /// Rotation limits for the view on this stage, given in degrees as Unity Euler angles.
    /// </summary>
    public float MinRotationY;
    public float MaxRotationY;
    public float MinRotationX;
    public float MaxRotationX;
    /// <summary>
    /// Time allowed per difficulty, with a separate timer for the boss.
    /// </summary>
    public float StageTimeEasy;
    public float StageTimeMedium;
    public float StageTimeHard;
    public float BossTime;
    public int StageIndex;

    public string AmbientSound;
    public string AmbientSoundRandom;
    
    /// <summary>
    /// Playback rate per difficulty, where 1 is normal speed.
    /// </summary>
    public float BossVehiclePlayrateEasy = 1.0f;
    public float BossVehiclePlayrateMedium = 1.0f;
    public float BossVehiclePlayrateHard = 1.0f;
}
