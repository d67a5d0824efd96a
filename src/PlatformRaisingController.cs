/*
 * Randomizes a pooled platform piece each time it spawns, and makes some pieces drop and then rise
 * again. About a quarter of pieces sink by 5 units, another quarter by 10, a fifth are flagged to
 * disappear, and the rest stay put.
 */
using BradaVik.Level;
using UnityEngine;

public class PlatformRaisingController : MonoBehaviour
{
	private bool needDisappear;
	private bool isRaising;
	private float raiseUpVelocity;
	public float raiseUpAcceleration = 70f;
	private Vector3 startScale;

	private void Awake ()
	{
		startScale = transform.localScale;
	}

	// A pooled piece is laid again: it starts as a new one does.
	private void OnSpawned ()
	{
		transform.localScale = startScale;
		isRaising = needDisappear = false;
		raiseUpVelocity = 0;
		float randomValue = Random.value;
		// With Random.value in 0 to 1, the thresholds give shares of 25%, 25%, 20% and 30%.
		if (randomValue < 0.25f) {
			transform.position -= Vector3.up * 5f;
		} else if (randomValue < 0.5f) {
			transform.position -= Vector3.up * 10f;
		} else if (randomValue < 0.7f) {
			needDisappear = true;
		}
	}
	
	private void Update ()
	{
		if (isRaising) {
			float newYPos = transform.position.y;

			// Velocity grows by the acceleration each second. With the default of 70, it reaches
			// 70 units per second after one second of rising.
			raiseUpVelocity += raiseUpAcceleration * Time.deltaTime;

			newYPos += raiseUpVelocity * Time.deltaTime;

			transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
		} else if (transform.position.z < 200 && needDisappear) {
			float scaleSize = Random.Range(0.3f, 0.5f);
			transform.localScale = new Vector3(scaleSize * transform.localScale.x, transform.localScale.y,
				scaleSize * transform.localScale.z);
			transform.position -= Vector3.up * 10f;
			
			isRaising = true;
		}
	}
}
