/*
 * A credit pickup that awards bonus credits when the player reaches it. While the magnet is on, it
 * is also pulled toward the player from farther away. Collecting spawns a particle burst at the
 * player, which the pool removes after 2 seconds, and then sends the pickup back to the Powerups
 * pool.
 */
using UnityEngine;
using PathologicalGames;
public class CreditPowerUp : Powerup {
	[SerializeField] GameObject collisionParticles;
	
	void Update ()
	{
		// Only pickups within 50 units sideways and between 0 and 50 ahead in z are pulled. Any
		// others wait until the plain range check would catch them.
		if (GameManager.Player.magnetOnStatus) {
			if (Mathf.Abs (transform.position.x) < 50f) {
				if (transform.position.z < 50f) {
					if (transform.position.z > 0f) {
						Transform t = this.transform.parent;	
						// The target is the world point 6 units ahead on z, converted into the
						// parent's local space. The pickup steps toward it at 40 local units per
						// second.
						Vector3 targetV = t.InverseTransformPoint (Vector3.forward * 6f);
						transform.localPosition += (targetV - transform.localPosition).normalized * 40f * Time.deltaTime;
						if (Mathf.Abs (transform.position.x) < sphereRadius) {
							if (Mathf.Abs (transform.position.z) < 6f) {
								OnCollected ();
							}
						}
					}
				}				
			}
		} else {
			if (Mathf.Abs (transform.position.x) < sphereRadius) {
				if (transform.position.z < 6f) {
					if (transform.position.z > 0f) {
						OnCollected ();
					}
				}
			}
		}
	}

	public override void ApplyPowerup ()
	{
		//when collected adds a number of credits to the player's stash
		GameManager.AwardCredits (bonusAmount);
		Transform expo = PoolManager.Pools ["Particles"].Spawn (collisionParticles, GameManager.Player.transform.position, Quaternion.identity);
		PoolManager.Pools ["Particles"].Despawn (expo, 2f);
		
		// The pickup is detached from the row that laid it before it goes back to the pool.
		transform.parent = null;
		PoolManager.Pools ["Powerups"].Despawn (transform);		
	}
}
