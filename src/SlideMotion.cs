/*
 * Moves a pooled object between a base position and base plus offset. By default it follows a
 * repeating triangle wave over cycleTime. With playOnce, it makes a single pass along motionCurve
 * once its z drops below startPlayDisance. The base is the spawn position in offset mode, or
 * fixedStartPos in fromto mode. On spawn, the object restores its position and phase, may stay
 * still according to motionPossibility, randomizes its phase unless FixedStartPhase is set, and
 * can delay its start by up to a second through startSig.
 */
using UnityEngine;

public class SlideMotion : MonoBehaviour
{
	public Vector3 offset = Vector3.up;
	
	public float cycleTime = 4.0f;
	
	public AnimationCurve motionCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.5f, 1.0f),
		new Keyframe(1.0f, 0.0f));
	
	public float motionPossibility = 1;
	
	public bool needRestoreOriginalPos = true;

    public Vector3 fixedStartPos;

    public bool FixedStartPhase;

    public bool playOnce;
    public float startPlayDisance;
    private float timeUsed;

	[SerializeField]
	private SlideMode slideMode;
	
	private Vector3 startPos;
	
	[SerializeField]
	private float phase;

	private bool donotMove;
	
	private Vector3 originalLocalPos;
	
	private float originalPhase;

	public bool useStartSig;

    public Renderer render;

	private bool startSig;
	
	private void Awake()
	{
		originalLocalPos = transform.localPosition;
		// phase is serialized, so this keeps the inspector value for later spawns.
		originalPhase = phase;
	}
	
	private void OnSpawned()
	{
        this.timeUsed = 0;
		
		startSig = false;
		donotMove = false;
		
		if (needRestoreOriginalPos) {
			transform.localPosition = originalLocalPos;
		}

        //需要初始化phase，防止从pool中取出来后phase值不为0
        phase = originalPhase;
		
		// Random.value is in 0 to 1. With motionPossibility 0.3, about 70% of spawns stay still,
		// and a value of 1 almost always moves.
		if (Random.value > motionPossibility) {
			donotMove = true;
		}
		startPos = transform.localPosition;
		
		//hide the plank
		transform.position -= Vector3.up * 100;
		
        if(!this.FixedStartPhase){
            phase = Random.value;
        }
		
		if (useStartSig) {
			// Motion is held back for a random delay of 0 to 1 second.
			Invoke("SetStartSig", Random.value);
		}
	}
	
	private void SetStartSig()
	{
		startSig = true;
	}
	
	/// <summary>
	/// Puts the object back at the local position captured in Awake.
	/// </summary>
	public void ResetPos()
	{
		transform.localPosition = originalLocalPos;
	}
	
	private void Update()
	{
		if (useStartSig && !startSig) {
			return;
		}
		
		if (donotMove) {
			return;
		}

        if(this.playOnce){
            if(transform.position.z < this.startPlayDisance)
            {
                this.timeUsed += Time.deltaTime;
                if(this.timeUsed > this.cycleTime)
                {
                    // After one pass, the object keeps the last pose it was given. The default
                    // curve ends at 0, so that pose is near the start.
                    return;
                }

                this.phase = this.timeUsed / this.cycleTime;
                this.phase = Mathf.Clamp(this.phase, 0, 1);
                float progress = this.motionCurve.Evaluate(this.phase);

                switch(this.slideMode){
                    case SlideMode.offset:
                        transform.localPosition = Vector3.Lerp(startPos, startPos + offset, progress);
                        break;
                    case SlideMode.fromto:{
                        transform.localPosition = Vector3.Lerp(this.fixedStartPos, this.fixedStartPos + offset, progress);
                        break;
                    }
                }
            }
        }
        else{
            float speedRatio = 1.0f;

            phase += speedRatio * Time.deltaTime / cycleTime;
            // The phase wraps into 0 to 1, so the loop never ends.
            phase = Mathf.Repeat(phase, 1);

            // The looping branch uses the triangle from GetBlend and ignores motionCurve.
            float progress = GetBlend(phase);

            switch(this.slideMode){
                case SlideMode.offset:
                    transform.localPosition = Vector3.Lerp(startPos, startPos + offset, progress);
                    break;
                case SlideMode.fromto:{
                    transform.localPosition = Vector3.Lerp(this.fixedStartPos, this.fixedStartPos + offset, progress);
                    break;
                }
            }
        }
	}

    /// <summary>
    /// Maps phase to a triangle wave: 0.25 gives 0.5, 0.5 gives the peak of 1, and 0.75 gives 0.5
    /// on the way back.
    /// </summary>
    private float GetBlend(float value)
    {
        if(value <= 0.5f)
        {
            return 2f * value;
        }else{
            return 2f - 2f * value;
        }
    }
}
