/*
 * Each time the object spawns from the pool, it picks a random scale between minScale and
 * maxScale. It can give Z the same value as X, and it can randomize the yaw. With scaleMotion, the
 * object starts at zero scale and grows linearly to that target over scaleDuration. Despawning
 * resets it to unit scale.
 */
using UnityEngine;

public class RandomScaler : MonoBehaviour
{
	[Tooltip("The minimum scale value to use for this object")]
	public Vector3 minScale = Vector3.one;
	
	[Tooltip("The maximum scale value to use for this object")]
	public Vector3 maxScale = Vector3.one;

	public bool identicalXZScale;

	public bool randomRotation;

	public bool scaleMotion;
	public float scaleDuration;

	private Vector3 targetScale;
	private float timeUsed;

	void OnSpawned()
	{
        timeUsed = 0;

		Vector3 newScale = new Vector3();

		if (identicalXZScale) {
			// Each axis draws its own Random.value, so the axes vary independently within their
			// ranges.
			newScale.x = Mathf.Lerp(minScale.x, maxScale.x, Random.value);
			newScale.z = newScale.x;
			newScale.y = Mathf.Lerp(minScale.y, maxScale.y, Random.value);
		} else {
			newScale.x = Mathf.Lerp(minScale.x, maxScale.x, Random.value);
			newScale.y = Mathf.Lerp(minScale.y, maxScale.y, Random.value);
			newScale.z = Mathf.Lerp(minScale.z, maxScale.z, Random.value);
		}

		if (scaleMotion) {
			transform.localScale = Vector3.zero;
			targetScale = newScale;
		} else {
			transform.localScale = newScale;
		}

		if (randomRotation) {
			// The integer Random.Range gives a whole-degree yaw from 0 to 359.
			transform.localEulerAngles = Vector3.up * Random.Range(0, 360);
		}
	}

	private void Update()
	{
		if (scaleMotion) {
			timeUsed += Time.deltaTime;
			// Vector3.Lerp clamps its factor, so the scale stops at the target once timeUsed
			// reaches scaleDuration.
			transform.localScale = Vector3.Lerp(Vector3.zero, targetScale, timeUsed / scaleDuration);
		}
	}

	void OnDespawned()
	{
		timeUsed = 0;
		transform.localScale = Vector3.one;
	}
}
