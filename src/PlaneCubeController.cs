/*
 * Puts the object back at height zero each time it stops touching an object on the Obstacle or
 * ChildObstacle layer.
 */
using UnityEngine;

public class PlaneCubeController : MonoBehaviour
{
	private int obstacleLayer;
	private int childObstacleLayer;

	private void Start ()
	{
		obstacleLayer = 1 << LayerMask.NameToLayer("Obstacle");
		childObstacleLayer = 1 << LayerMask.NameToLayer("ChildObstacle");
	}
	
	private void Update () {
	
	}

	void OnCollisionExit(Collision collisionInfo)
	{
		// Shifting by the layer index gives the same one-bit form as the cached masks, so plain
		// equality tests the layer.
		int collisionLayerMask = 1 << collisionInfo.gameObject.layer;
		if(collisionLayerMask == obstacleLayer || collisionLayerMask == childObstacleLayer){
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}
	}
}
