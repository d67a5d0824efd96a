/*
 * A pickup that puts the player in invisible mode and awards bonus credits once it comes within
 * sphereRadius sideways and 0 to 6 units ahead in z. It then spawns a short particle burst and
 * goes back to the Powerups pool.
 */
using UnityEngine;
using PathologicalGames;
public class InvisibleNPCPowerUp : Powerup
{
		[SerializeField] GameObject collisionParticles;

		void Update ()
		{
				if (Mathf.Abs (transform.position.x) < sphereRadius) {
						if (transform.position.z < 6f) {
								if (transform.position.z > 0f) {
										OnCollected ();
								}
						}
				}
		}

		public override void ApplyPowerup ()
		{
				GameManager.Player.EnterInvisibleMode ();
		GameManager.AwardCredits (bonusAmount);
				Transform expo = PoolManager.Pools ["Particles"].Spawn (collisionParticles, GameManager.Player.transform.position, Quaternion.identity);
				PoolManager.Pools ["Particles"].Despawn (expo, 2f);
				
				transform.parent = null;
				PoolManager.Pools ["Powerups"].Despawn (transform);		
		}
}
