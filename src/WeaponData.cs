using UnityEngine;

//simple class to implement the base values of a weapon
public class WeaponData
{
	public float Recoil;
	public float Damage;
	public float Stability;
	public float ReloadTime;
	public float ShootSpeed;
	/// <summary>
	/// Clip size is stored as a float.
	/// </summary>
	public float AmmoClip;
	//stats used on the preview
	public int StatDamage;
    public int StatStability;
    public int StatReload;
    public int StatAmmo;
    public int StatNoise;
	public int WeaponID;

    // Sound tuning
    public string ShotSound;
}
