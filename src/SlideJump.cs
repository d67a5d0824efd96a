/*
 * Moves an object along slideDirection, switching between a flat slide for slideWaitTime seconds
 * and a ballistic hop. During a hop, vertical speed is jumpSpeed minus gravity times the time
 * since the hop started. When the object comes back below its spawn height, it lands at that
 * height and waits again. In ping-pong mode, touching an Obstacle-layer object reverses the slide.
 */
using UnityEngine;

public class SlideJump : MonoBehaviour
{
	public Vector3 slideDirection = Vector3.right;
	public float slideSpeed;

	public float jumpSpeed;
	public float gravity;

	public float slideWaitTime;

	public bool isRandomStartPos;
	public Vector3 startPos;
	public Vector3 endPos;

	public bool pingPongMode;

	private float timeUsed;
	private float startYPos;

	private SlideJumpState slideJumpState;
	private Transform trans;

	private int layerIndex; //记录我们的Obstacle在第几层

	// Use this for initialization
	private void OnSpawned ()
	{
		trans = transform;
		timeUsed = 0;

		// The landing height is the world Y read at spawn, before any random local position is
		// applied.
		startYPos = trans.position.y;

		layerIndex = LayerMask.NameToLayer("Obstacle");

		if (isRandomStartPos) {
			Vector3 randomPos = Vector3.Lerp(startPos, endPos, Random.value);
			trans.localPosition = randomPos;
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		timeUsed += Time.deltaTime;

		if (slideJumpState == SlideJumpState.jumping) {
			Vector3 delta = slideSpeed * Time.deltaTime * slideDirection;

			// For example, jumpSpeed 10 and gravity 20 give a rise of 0.5 s and a peak about 2.5
			// units above the start.
			float yOffset = (jumpSpeed - gravity * timeUsed) * Time.deltaTime;
			delta.y = yOffset;

			Vector3 targetPos = trans.position + delta;

			// The landing check runs only while the object is falling, so a hop that starts
			// exactly at ground height isn't cut off on its first frame.
			if (yOffset < 0 && targetPos.y < startYPos) {
				targetPos.y = startYPos;

				slideJumpState = SlideJumpState.slideWait;
				timeUsed = 0;
			}

			trans.position = targetPos;
		} else {
			Vector3 delta = slideSpeed * Time.deltaTime * slideDirection;
			Vector3 targetPos = transform.position + delta;

			if (timeUsed > slideWaitTime) {
                slideJumpState = SlideJumpState.jumping;
				timeUsed = 0;
			}

			trans.position = targetPos;
		}
	}

	/// <summary>
	/// 重写碰撞函数，当碰撞是指定layer时，执行转向
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		// layerIndex holds a layer number, not a mask, so it is compared directly with the
		// collider's layer.
		if (pingPongMode && collision.gameObject.layer == layerIndex) {
			slideSpeed = -slideSpeed;
		}
	}
}
