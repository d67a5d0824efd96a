/*
 * Each time the object spawns, it can get a random scale and a rotation picked between beginEuler
 * and endEuler. Each frame it can then grow toward that scale and ease its local Y toward
 * targetYPos. With needDistanceTrigger set, nothing advances until the object's z falls below
 * triggerDistance, and timing restarts at that moment.
 */
using UnityEngine;
using BradaVik.Level;
using BradaVik.Recycle;

public class RandomScalerPos : MonoBehaviour
{
    // Layout variables
    private float margin = 4f;
    private float blockSize = 64f;
    
	[Tooltip("The minimum scale value to use for this object")]
	public Vector3 minScale = Vector3.one;

	[Tooltip("The maximum scale value to use for this object")]
	public Vector3 maxScale = Vector3.one;

    public bool needScale;
    public bool identicalScale;
    public bool identicalXZScale;

    public int minIdenticalScale;
    public int maxIdenticalScale;

    [Tooltip("if random Object's position")]
    public bool randomPos;

    [Tooltip("if Set Object's position range manually")]
    public bool setPosRange = true;
    
    [Tooltip("if Set Object's size manually")]
    public bool setObjSize;
    [Tooltip("Set Object's size, only used when setObjSize true")]
    public Vector3 objSize;
    
    [Tooltip("Set Object's position range, only used when setPosRange true")]
    public Vector3 startPos;
	[Tooltip("Set Object's position range, only used when setPosRange true")]
	public Vector3 endPos;

    public bool scaleMotion;
	public float scaleDuration;

    public bool posMotion;
    public float posMoveDuration;
    public float targetYPos;

	private Vector3 targetScale;
	private float timeUsed;

    public bool needDistanceTrigger;
    public float triggerDistance;
    public bool distanceTriggered;

    public bool randomRotation;
    public Vector3 beginEuler;
    public Vector3 endEuler;

    void OnSpawned()
	{
        timeUsed = 0;
        distanceTriggered = false;

		Vector3 newScale = new Vector3(1f, 1f, 1f);

        if(this.needScale) {
            if (identicalScale) {
                // One factor scales all three axes. The int bounds still give fractional results:
                // with bounds 1 and 3 and a random value of 0.5, the factor is 2.
                newScale *= Mathf.Lerp(minIdenticalScale, maxIdenticalScale, UnityEngine.Random.value);
            } else if (identicalXZScale) {
                newScale.x = Mathf.Lerp(minScale.x, maxScale.x, Random.value);
                newScale.z = newScale.x;
                newScale.y = Mathf.Lerp(minScale.y, maxScale.y, Random.value);
            } else {
                newScale.x = Mathf.Lerp(minScale.x, maxScale.x, Random.value);
                newScale.y = Mathf.Lerp(minScale.y, maxScale.y, Random.value);
                newScale.z = Mathf.Lerp(minScale.z, maxScale.z, Random.value);
            }

            // The growth from zero in Update reads targetScale, so it has to be set here before
            // the scale is zeroed.
            if (scaleMotion) {
                this.targetScale = newScale;
                transform.localScale = Vector3.zero;
            } else {
                transform.localScale = newScale;
            }
        }

		if (randomRotation) {
            // A single random value drives all three angles, so the result lies on the straight
            // line between the two Euler sets rather than varying each axis separately.
            transform.localEulerAngles = Vector3.Lerp(this.beginEuler, this.endEuler, UnityEngine.Random.value);
		}
	}

    private void Update()
	{
        if(this.needDistanceTrigger){
            if(!this.distanceTriggered){
                // Once set, the flag stays true, so later frames skip this block and animate.
                if(transform.position.z < this.triggerDistance){
                    this.distanceTriggered = true;
                    // Restarting the timer makes the motion's timing count from the moment of
                    // triggering.
                    this.timeUsed = 0;
                }

                // Returning before the timer line keeps timeUsed at zero while the object waits.
                return;
            }
        }

		timeUsed += Time.deltaTime;

        if(this.scaleMotion){
            // This lerps from the current scale, not a fixed start, so each frame closes a growing
            // share of the remaining gap. The object reaches the target exactly once timeUsed
            // reaches scaleDuration, because the factor is then at least 1.
            transform.localScale = Vector3.Lerp(transform.localScale, this.targetScale, timeUsed / scaleDuration);
        }

        if(this.posMotion){
            // The same current-to-target easing as the scale: Y lands on targetYPos once timeUsed
            // reaches posMoveDuration.
            var newPosY = Mathf.Lerp(transform.localPosition.y, this.targetYPos, timeUsed / posMoveDuration);
            transform.localPosition = new Vector3(transform.localPosition.x, newPosY, transform.localPosition.z);
        }
	}
}
