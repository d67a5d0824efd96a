using UnityEngine;

namespace BradaVik.Level
{
	/// <summary>
	/// A level piece that swings its Bob to and fro about the pendulum's own position.
	/// </summary>
	public class Pendulum : MonoBehaviour
	{
		[Tooltip("The hanging part; PendulumDestroy clears it when that part is destroyed")]
		public Transform Bob;
		public Vector3 swingAxis = Vector3.forward;
		public float maxAngle = 45f;
		public float period = 2f;

		private float timeUsed;
		private float angle;

		/// <summary>
		/// A pooled respawn brings the bob back to rest and starts the swing over.
		/// </summary>
		private void OnSpawned ()
		{
			if (Bob != null)
			{
				Bob.RotateAround (transform.position, swingAxis, -angle);
			}
			angle = 0;
			timeUsed = 0;
		}

		private void Update ()
		{
			if (Bob == null)
				return;

			timeUsed += Time.deltaTime;
			// The angle follows a sine: 0, maxAngle, 0, -maxAngle over one period.
			float newAngle = maxAngle * Mathf.Sin (2 * Mathf.PI * timeUsed / period);
			Bob.RotateAround (transform.position, swingAxis, newAngle - angle);
			angle = newAngle;
		}
	}
}
