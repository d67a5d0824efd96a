/*
 * The static entry points forward to the single instance stored in Awake, so they need that Awake
 * to have run first; before it, the instance is null. The static status ints are shared by every
 * caller, with shield starting at 1 and the other two at 0.
 */
using UnityEngine;

public class PowerupManager : MonoBehaviour {
	
	public static int PowerupShieldStatus = 1;
	public static int PowerupSpeedBoostStatus = 0;
	public static int powerupSpeedDownStatus = 0;
	
	public int powerupStatus;
	
	/// <summary>
	/// This holds the last PowerupManager to run Awake; every static method calls through it.
	/// </summary>
	private static PowerupManager instance;
	
	private PlayerControl player;

	
	void Awake ()
	{
		instance = this;
	}
	
	void Start ()
	{
		// The player is cached from GameManager at Start, after all Awake calls have run.
		player = GameManager.Player;
	}
	
	public static void CancelAllPowerups ()
	{
		instance.Reset ();
	}
	
	public static void OnSpeedBoostCollected (float boostAmount, float boostTime, float fadeIntime, float fadeOutTime)
	{
		instance.ApplySpeedBoost (boostAmount, boostTime, fadeIntime, fadeOutTime);
	}
	
	public static void OnSpeedDownCollected (float speedFactor, float duration, float fadeTime)
	{
		instance.ApplySpeedDown (speedFactor, duration, fadeTime);
	}
	
	private void ApplySpeedBoost (float boostAmount, float boostTime, float fadeInTime, float fadeOutTime)
	{		
	}
	
	
	private void ApplySpeedDown (float speedFactor, float duration, float fadeTime)
	{
	}
	
	private void Reset ()
	{
	}
}
