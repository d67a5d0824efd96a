/*
 * Spins the object about rotateAxis at speed degrees per second, either in place or around
 * axisPosTrans's position. With rotateOnce set, it spins only while z is below 100 and for about
 * rotateDuration seconds after each spawn.
 */
using UnityEngine;

public class SelfRotate : MonoBehaviour
{
	public Vector3 rotateAxis;
	public float speed;

	public bool rotateOnce;
	public float rotateDuration;

	public bool rotateWithOffset;
	public Transform axisPosTrans;

	private Transform trans;
	private float timeUsed;

    public bool isRandomStart;


	// Use this for initialization
	void Start ()
	{
		trans = transform;

        if(this.isRandomStart)
        {
		    // This scales the axis by a random angle up to 360. A unit axis gets a random start
		    // angle on that axis and zero on the others.
		    trans.localEulerAngles = rotateAxis * Random.value * 360;
        }
    }

	void OnSpawned ()
	{
		// A respawn from the pool may turn once more.
		timeUsed = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (rotateOnce) {
			// timeUsed advances only inside this check, so time spent before z drops below 100
			// doesn't count toward rotateDuration.
			if (trans.position.z < 100 && timeUsed <= rotateDuration) {
				timeUsed += Time.deltaTime;
				if (rotateWithOffset) {
					trans.RotateAround(axisPosTrans.position, rotateAxis, speed * Time.deltaTime);
				} else {
					trans.Rotate(rotateAxis * speed * Time.deltaTime);
				}
			}
		} else {
			if (rotateWithOffset) {
				trans.RotateAround(axisPosTrans.position, rotateAxis, speed * Time.deltaTime);
			} else {
				trans.Rotate(rotateAxis * speed * Time.deltaTime);
			}
		}
	}
}
