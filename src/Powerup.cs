/*
 * Base for the collectible pickups. Subclasses supply ApplyPowerup, and OnCollected plays the
 * configured sound just before calling it. When a pickup is spawned from a pool and overlaps an
 * obstacle within sphereRadius, it is unparented and despawned at once. The default Update pulls a
 * pickup lying within 32 units toward the point 6 units ahead and collects it within 1 unit
 * sideways.
 */
using UnityEngine;
using PathologicalGames;

public abstract class Powerup : MonoBehaviour {
	
	[Tooltip("The amount of credits to award")]
	public int bonusAmount = 10;
	
	[Tooltip("A message to display when the powerup is collected")]
	public string infoText;
	public float sphereRadius = 3f;
	
	public string audioName;
	
	private int obstacleLayer;
	
	public abstract void ApplyPowerup();
	
	
	void Awake ()
	{
		// The bit mask covers both obstacle layers and is used by the overlap check in OnSpawned.
		obstacleLayer = 1 << LayerMask.NameToLayer("Obstacle") | 1 << LayerMask.NameToLayer("ChildObstacle");
	}	
	
	void Update ()
	{
		if (Mathf.Abs (transform.position.x) < 32f) {
			if (Mathf.Abs (transform.position.z) < 32f) {
				Transform t = this.transform.parent;	
				Vector3 targetV = t.InverseTransformPoint (Vector3.forward*6f);
				transform.localPosition += (targetV - transform.localPosition).normalized * 40f * Time.deltaTime;
				
				if (Mathf.Abs (transform.position.x) < 1f) {
					if (Mathf.Abs (transform.position.z) < 6f) {
						OnCollected ();
					}
				}
			}
		}
	}
		
	void OnSpawned ()
	{
		
		// The check runs at the spawn position, so a pickup laid inside an obstacle never appears.
		if (Physics.CheckSphere (transform.position, sphereRadius, obstacleLayer)) {
			transform.parent = null;
			PoolManager.Pools ["Powerups"].Despawn (transform);
		}
	}
	
	public void OnCollected ()
	{
		
		GameManager.PlaySoundFX (audioName);
		ApplyPowerup ();
	}

}
