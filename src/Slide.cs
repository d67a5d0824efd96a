using UnityEngine;

public class Slide : MonoBehaviour
{
	public Vector3 slideDirection = Vector3.right;
	public float slideSpeed;

	public bool isRandomStartPos;
	public Vector3 startPos;
	public Vector3 endPos;

	public bool needDelay; 
	public float delayTime;

	public bool pingPongMode;

	private Transform trans;
	private float timeDelayed;
	private float originalDelayTime;

	private int layerIndex; //记录我们的Obstacle在第几层

	private void Awake ()
	{
		// Captured once, so every respawn draws its delay from the prefab's.
		originalDelayTime = delayTime;
	}

	private void OnSpawned ()
	{
		trans = transform;
		timeDelayed = 0;

		// Collisions are matched by layer number, not by mask.
		layerIndex = LayerMask.NameToLayer("Obstacle");

		if (isRandomStartPos) {
			Vector3 randomPos = Vector3.Lerp(startPos, endPos, Random.value);
			trans.localPosition = randomPos;
		}

		if (needDelay) {
			// The prefab's delayTime times a random factor from 0 to 1.
			delayTime = originalDelayTime * Random.value;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		timeDelayed += Time.deltaTime;
		if (timeDelayed > delayTime) {
			trans.Translate(slideSpeed * Time.deltaTime * slideDirection);
		}
	}

	/// <summary>
	/// 重写碰撞函数，当碰撞是指定layer时，执行转向
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (pingPongMode && collision.gameObject.layer == layerIndex) {
			// In ping-pong mode, hitting an Obstacle-layer object reverses the slide.
			slideSpeed = -slideSpeed;
		}
	}
}
