/*
 * Clears its triggered flag each time the object spawns.
 */
using UnityEngine;

public class SignalController : MonoBehaviour
{
	private bool triggered;

	private void OnSpawned()
	{
		triggered = false;
	}
}
