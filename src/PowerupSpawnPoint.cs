/*
 * Marks a spawn position in the editor with a small red sphere gizmo.
 */
using UnityEngine;

public class PowerupSpawnPoint : MonoBehaviour {

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (this.transform.position, 0.5f);		
	}


}
