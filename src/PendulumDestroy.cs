/*
 * When this object is destroyed, it clears the linked pendulum's Bob reference.
 */
using BradaVik.Level;
using UnityEngine;

public class PendulumDestroy : MonoBehaviour
{
	public Pendulum pendulum;

	private void Start () {
	
	}
	
	private void Update () {
	
	}

	void OnDestroy()
	{
		pendulum.Bob = null;
	}
}
