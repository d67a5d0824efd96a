/*
 * Turns the object from its start angles toward start plus offset once, over cycleTime seconds,
 * eased by motionCurve. It can wait for controllerTrigger, for z to fall below triggerDistance, or
 * for both.
 */
using UnityEngine;

public class PullDownRotation : MonoBehaviour
{
	public Vector3 offset = Vector3.up;
	
	public float cycleTime = 4.0f;
	
	public AnimationCurve motionCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.5f, 0.25f),
		new Keyframe(1.0f, 1.0f));

	public bool isDistanceTrigger;
	public float triggerDistance;
	
	public bool isControllerTrigger;
	public bool controllerTrigger;
	
	private Vector3 startAngle;
	
	private Transform trans;
	
	private float phase;
	
	private bool soundPlayed;
	
	private void Awake()
	{
		trans = transform;
		startAngle = trans.eulerAngles;
	}
	
	private void OnSpawned()
	{
		// Each spawn starts from zero angles instead of the angles captured in Awake.
		transform.eulerAngles = Vector3.zero;
		startAngle = Vector3.zero;
		phase = 0;
		soundPlayed = false;
	}
	
	private void Update()
	{	
		if (isControllerTrigger) {
			if (!controllerTrigger) {
				return;
			}
		}
		
		if (isDistanceTrigger) {
			if (trans.position.z >= triggerDistance) {
				return;
			}
		}

		float speedRatio = 1.0f;
		phase += speedRatio * Time.deltaTime / cycleTime;
		// Clamping holds the final pose after one cycle. With cycleTime 4, phase reaches 1 after 4
		// seconds and stays there.
		phase = Mathf.Clamp(phase, 0, 1);
		float progress = motionCurve.Evaluate(phase);

		transform.eulerAngles = Vector3.Lerp(startAngle, startAngle + offset, progress);
	}
}
