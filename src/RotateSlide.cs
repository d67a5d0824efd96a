/*
 * Slides an object along slideAxis in world space while turning it about rotationAxis, in one of
 * several MotionType patterns. The slide speed comes from the radius, so the distance moved per
 * second equals the arc length that rotateSpeed degrees would trace at that radius. With
 * isDistanceTrigger set, motion runs only while z is at or below triggerDistance.
 */
using BradaVik.Recycle;
using UnityEngine;
using BradaVik;

public class RotateSlide : MonoBehaviour
{
	public MotionType motionType;

    public bool isDistanceTrigger;
    public float triggerDistance;

    public Vector3 rotationAxis;
	public Vector3 slideAxis;
    public float radius;
	public float rotateSpeed;
	private float slideSpeed;

	public float peroidTimeLength;
	private float timeUsed;

	private Transform trans;

	private void Start ()
	{
		// For example, radius 1 and rotateSpeed 90 degrees per second give 1 × 0.01745 × 90 ≈ 1.57
		// units per second. The value is computed only in Start, so later changes to radius or
		// rotateSpeed don't affect it.
		this.slideSpeed = this.radius * Mathf.Deg2Rad * this.rotateSpeed;

		trans = transform;

		timeUsed = 0;
	}

	private void OnSpawned ()
	{
		// A respawn from the pool starts the motion over.
		timeUsed = 0;
	}

	private void Update ()
	{
        // Because && binds tighter than ||, this reads as: triggered and in range, or no trigger
        // at all.
        if(isDistanceTrigger && trans.position.z <= triggerDistance || !isDistanceTrigger)
        {
            timeUsed += Time.deltaTime;

            if(this.motionType == MotionType.Repeat){
                // Repeat moves for one period after spawning, then stops until the next spawn
                // resets timeUsed.
                if (timeUsed <= peroidTimeLength) {
                    transform.Translate(this.slideAxis * this.slideSpeed * Time.deltaTime, Space.World);
                    transform.Rotate(this.rotateSpeed * Time.deltaTime * this.rotationAxis);
                }
            }
            else if(this.motionType == MotionType.PingPong){
                // The time wraps into 0 to twice the period. The first half moves forward and the
                // second half undoes it. For example, with a period of 2, a time of 3.5 falls in
                // the backward half.
                timeUsed = Mathf.Repeat(timeUsed, 2 * peroidTimeLength);
                if (timeUsed <= peroidTimeLength) {
                    transform.Translate(this.slideAxis * this.slideSpeed * Time.deltaTime, Space.World);
                    transform.Rotate(this.rotateSpeed * Time.deltaTime * this.rotationAxis);
                }
                else{
                    transform.Translate(-this.slideAxis * this.slideSpeed * Time.deltaTime, Space.World);
                    transform.Rotate(-this.rotateSpeed * Time.deltaTime * this.rotationAxis);
                }
            }
            else if(this.motionType == MotionType.Plus){
                // Plus moves in discrete steps: each time a period elapses, it jumps one second's
                // worth of slide and rotation at once, then restarts the count.
                if (timeUsed >= peroidTimeLength) {
                    transform.Translate(this.slideAxis * this.slideSpeed, Space.World);
                    transform.Rotate(this.rotateSpeed * this.rotationAxis);

                    timeUsed = 0;
                }
            }
            else{
                // Any other MotionType moves continuously, without a time limit.
                transform.Translate(this.slideAxis * this.slideSpeed * Time.deltaTime, Space.World);
                transform.Rotate(this.rotateSpeed * Time.deltaTime * this.rotationAxis);
            }
        }
	}
}
