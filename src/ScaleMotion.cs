/*
 * Each time the object spawns, it shrinks to zero and then grows uniformly and linearly to unit
 * scale over duration seconds.
 */
using UnityEngine;

public class ScaleMotion : MonoBehaviour
{
	public float duration;

	private float scaleProgress;
	private float timeUsed;

	private void OnSpawned ()
	{
		transform.localScale = Vector3.zero;

		scaleProgress = 0;
		timeUsed = 0;
	}

	private void Update ()
	{
		timeUsed += Time.deltaTime;
		scaleProgress = Mathf.Clamp01(timeUsed / duration);
		transform.localScale = Vector3.one * scaleProgress;
	}
}
