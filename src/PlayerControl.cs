/*
 * Drives the player's vehicle: it picks and spawns the character model, moves it through menu,
 * take-off, play and knocked poses, turns input into steer, tilt and speed each frame, and checks
 * for obstacles ahead and to the sides. The timed power-ups (super, invisible, double credit,
 * magnet) and the dash each set a status flag. The power-ups also start a pending Invoke chain
 * that flashes the HUD icon and finally clears the flag, so CancelInvoke in the reset and crash
 * paths stops all of them at once. Awake must run SetPlayerModel before ResetData, because the
 * reset reads MaxLifeNum and the render handler that the model sets. Power-ups that arrive during
 * take-off are queued in register flags and started in PostStartFlying.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class PlayerControl : MonoBehaviour {

    public GameObject[] playerPrefabs;
	/// <summary>
	/// Nothing in this class moves the transform by steer or speed; it applies only tilt, and these
	/// two properties expose the values.
	/// </summary>
	public float Steer {get {return steer;}}
	/// <summary>
	/// Reports 0 once crashed, so the forward sphere cast in HandlerCollision shrinks to its fixed
	/// length after a fatal hit.
	/// </summary>
	public float Speed {get {return crashed? 0 : speed;}}

    [Tooltip("A prefab to instantiate when the vehicle crashes")]
    public GameObject collisionParticles;
    [Tooltip("A prefab to instantiate when the vehicle crashes")]
    public GameObject shieldCollisionParticles;

    [Tooltip("The Collision radius of the vehicle")]
    public float collisionRadius = 0.5f;
    /// <summary>
    /// Parent for the instantiated character model; SetPlayerModel places the model at its local
    /// origin with no rotation.
    /// </summary>
    public Transform playerShell;
    public PlayerMeshRenderHandler playerRenderHandler;
    public Material invisibleMat;

    /// <summary>
    /// Set to 3, 4 or 5 by SetPlayerModel from the active character, and copied into lifeCounter by
    /// both reset paths.
    /// </summary>
    private int MaxLifeNum = 3;
    private float MaxTiltAngle;
    private float MaxTiltSpeed;
    /// <summary>
    /// Overwritten in Awake: 80 on screens judged to be tablets and 70 otherwise; MaxBaseSteerSpeed
    /// gets 24 or 21 the same way.
    /// </summary>
    private float MaxBaseSpeed = 80f;
    private float speedDelta = 5f;
    private float steerDelta = 1.5f;
    /// <summary>
    /// Multiplier on both base speed and steer speed: it ramps from 0 to 1 at 0.5 per second after
    /// a reset, and toward 1.3 while dashing.
    /// </summary>
    private float speedFactor;
    private float speed; // current forward speed of the vehicle
    /// <summary>
    /// Each level adds speedDelta (5) to the base speed and steerDelta (1.5) to the steer speed;
    /// only ResetData sets it back to 0.
    /// </summary>
    public int speedLevel;
    public int maxSpeedLevel = 6;
    private float MaxBaseSteerSpeed = 24f;
    private float steer = 0.0f;
    private float tilt;

    /// <summary>
    /// Remaining hits before a crash. A crash happens only once this drops below 0, so with
    /// MaxLifeNum 3 the fourth unshielded hit is fatal (3, 2, 1, 0, then -1).
    /// </summary>
    private int lifeCounter = 3;

    public float tiltAngle = 30f;
    public float tiltSpeed = 10f;

    /// <summary>
    /// The max* times are base durations; each Enter method adds 2 seconds per shop level to get
    /// the timer it schedules from.
    /// </summary>
    private float maxSuperModeTime = 10f;
    private float superModeTimer = 10f;
    private float maxInvisibleTime = 10f;
    private float invisibleTimer = 10f;
    private float maxDoubleCreditTime = 10f;
    private float doubleCreditTimer = 10f;
    private float maxMagnetTime = 10f;
    private float magnetTimer = 10f;
    /// <summary>
    /// Dash length in seconds, read by HandlerDashStatus.
    /// </summary>
    private float totalDashTime = 3f;
    /// <summary>
    /// Passed to GameManager.ShowFrozenScreen on each non-fatal hit.
    /// </summary>
    private float meltTime = 6f;

    [SerializeField]
    private GameObject shield;
    [SerializeField]
    private ParticleSystem shieldPartical;

    /// <summary>
    /// Counts flick calls per mode; the eleventh call ends the mode.
    /// </summary>
    private int superModeIconFlickCounter;
    private int invisibleModeIconFlickCounter;
    private int magnetModeIconFlickCounter;
    private int doubleCreditModeIconFlickCounter;

    private bool crashed;

    [Header("Mobile Options")]
    [Range(1f,10f)]
    [Tooltip("How sensitive the turning is to changes in the device orientation")]
    public float accelerometerSensitivity = 4f;

  	private GameObject playerModel;
    private int powerupLayer;
    private int obstacleLayer;
    private int childObstacleLayer;
    private int npcLayer;
    /// <summary>
    /// Bit mask of the Obstacle and ChildObstacle layers, built in Awake; every physics cast in
    /// HandlerCollision is limited to it.
    /// </summary>
    private int collisionCheckLayers;

    private Animator playerModelAnimator;

    /// <summary>
    /// Touch zones for on-screen steering, set once in Awake from the screen size at that moment.
    /// </summary>
    private Rect leftTouchRect;
    private Rect rightTouchRect;

    public bool superModeStatus;
    public bool invisibaleStatus;
    public bool doubleCreditStatus;
    public bool magnetOnStatus;

    /// <summary>
    /// True only when super mode was started through EnterSuperModeButtonPressed;
    /// ResetSuperModeEffect uses it to decide whether to clear crashSnowManCounter.
    /// </summary>
    public bool superModeButtonPressing;

    public bool dashingStatus;

    private PlayerDashSubStatus playerDashSubStatus;
    private float dashTimer;

    private PlayerSubStatus playerSubStatus;

    /// <summary>
    /// Counts NPC hits for the whole round, across relives, and drives the 30-hit achievement; only
    /// ResetRoundData clears it.
    /// </summary>
    public int crashSnowManSafeCounter;
    /// <summary>
    /// Counts NPC hits toward showing the dash button. ResetData clears it, as does the start or
    /// end of a button-started super mode.
    /// </summary>
    public int crashSnowManCounter;
    /// <summary>
    /// Set when a power-up arrives before take-off finishes; PostStartFlying then starts the mode
    /// and clears the flag.
    /// </summary>
    private bool startSuperModeRegister;
    private bool startInvisibleModeRegister;
    private bool startDoubleCreditModeRegister;
    private bool startMagnetModeRegister;

    public int currentReliveCounter;
    public bool hasUseAdsForRelive;

    public bool changeCameraPos;

    private bool isTablet;

    /// <summary>
    /// Number of NPC hits needed before the dash button shows; it starts at 5 and grows by 5 with
    /// each button-started super mode.
    /// </summary>
    public int enterDashModeLevelNum;

    /// <summary>
    /// Clears counters that last a whole round; ResetData and ResetDataforRelive leave these alone.
    /// </summary>
    public void ResetRoundData()
    {
        currentReliveCounter = 0;
        crashSnowManSafeCounter = 0;
        hasUseAdsForRelive = false;
    }

    void Awake()
	{
        powerupLayer = LayerMask.NameToLayer("Powerup");
        obstacleLayer = LayerMask.NameToLayer("Obstacle");
        childObstacleLayer = LayerMask.NameToLayer("ChildObstacle");
        npcLayer = LayerMask.NameToLayer("NPCLayer");
        // Each layer index is shifted into a single bit, so one mask lets the casts below test
        // both layers.
        collisionCheckLayers = (1 << obstacleLayer) | (1 << childObstacleLayer);

        // Tablets get a higher base speed and steer speed than phones.
        isTablet = IsTablet();

        if (isTablet)
        {
            MaxBaseSpeed = 80f;
            MaxBaseSteerSpeed = 24f;
        }
        else
        {
            MaxBaseSpeed = 70f;
            MaxBaseSteerSpeed = 21f;
        }

        // Must run before ResetData, which uses MaxLifeNum and the render handler that this call
        // sets.
        SetPlayerModel();

        ResetRoundData();

        ResetData();

        // Each zone is half the screen wide and covers the middle half of its height. For
        // 1080x1920 the left zone spans x 0 to 540 and y 480 to 1440, so touches near the top or
        // bottom do not steer.
        leftTouchRect = new Rect(0, Screen.height / 4, Screen.width / 2, Screen.height / 2);
        rightTouchRect = new Rect(Screen.width / 2, Screen.height / 4, Screen.width / 2, Screen.height / 2);
  	}



    /// <summary>
    /// Full reset for a new game: cancels every pending Invoke (flick timers and take-off), zeroes
    /// motion and speed level, refills lives and turns off all HUD mode icons and the dash button.
    /// </summary>
    public void ResetData()
    {
        // Without this, an icon flick chain from the last game would keep running and could end a
        // mode started in the new game.
        CancelInvoke();

        GameManager.ResetData();



        speedLevel = 0;

        steer = 0;
        tilt = 0;
        speedFactor = 0;
        crashed = false;
        speed = 0;

        lifeCounter = MaxLifeNum;

        GameManager.instance.HudScreen.SetInitialLivesBarLength(MaxLifeNum);
        GameManager.instance.HudScreen.SetDashButtonStatus(false);
        GameManager.instance.HudScreen.SetSuperModeIconStatus(false);
        GameManager.instance.HudScreen.SetInvisibleModeIconStatus(false);
        GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(false);
        GameManager.instance.HudScreen.SetMagnetModeIconStatus(false);

        crashSnowManCounter = 0;


        dashingStatus = false;
        invisibaleStatus = false;
        superModeStatus = false;
        doubleCreditStatus = false;
        magnetOnStatus = false;

        ResetSuperModeEffect();
        ResetInvisibleEffect();

        // Puts the dash button threshold back to its starting value after button presses raised
        // it.
        enterDashModeLevelNum = 5;
    }

    /// <summary>
    /// Lighter reset after a crash. It keeps speedLevel, crashSnowManCounter, the dash threshold
    /// and the HUD dash button, but cancels timers, clears motion, refills lives and drops every
    /// mode flag.
    /// </summary>
    public void ResetDataforRelive()
    {
        CancelInvoke();

        GameManager.ResetDataForRelive();

        steer = 0;
        tilt = 0;
        speedFactor = 0;
        crashed = false;
        speed = 0;

        lifeCounter = MaxLifeNum;

        GameManager.instance.HudScreen.SetInitialLivesBarLength(MaxLifeNum);

        dashingStatus = false;
        invisibaleStatus = false;
        superModeStatus = false;
        doubleCreditStatus = false;
        magnetOnStatus = false;

        ResetSuperModeEffect();
        ResetInvisibleEffect();


    }

    /// <summary>
    /// Continues play after a crash: resets, snaps to the playing pose, then grants super mode so
    /// the player starts out shielded.
    /// </summary>
    public void Relive()
    {
        ResetDataforRelive();

        SetStatus(PlayerStatus.Playing);

        EnterSuperMode();
    }

    /// <summary>
    /// Puts the player transform, its animator and the camera into the pose for each phase.
    /// </summary>
    public void SetStatus(PlayerStatus playerStatus)
    {
        switch(playerStatus)
        {
            case PlayerStatus.MainMenu:
                // set camera

                Camera.main.transform.position = new Vector3(0f, 1.5f, -4f);

                transform.position = Vector3.right * 1.5f;

                // On the menu, character 1 faces 180 degrees and all others face 210.
                if(GameDatas.activePlayerID == 1)
                {
                    transform.eulerAngles = Vector3.up * 180f;
                }
                else
                {
                    transform.eulerAngles = Vector3.up * 210f;
                }

                playerModelAnimator.SetLayerWeight(1, 0f);
                playerModelAnimator.SetBool("Knocked", false);
                playerModelAnimator.SetInteger("Status", 0);
                break;
            // Take-off turns the player to face forward in 1 s and slides it to the origin in 2 s;
            // startFlying is scheduled for the moment the slide ends.
            case PlayerStatus.BegainingPlay:
                transform.DORotate(Vector3.zero, 1f);
                playerModelAnimator.SetInteger("Status", 5);
                CancelInvoke("SetPlayerRandomAnim");
                transform.DOMove(Vector3.zero, 2f);
                // While Starting, CalculateSpeed zeroes steer and tilt, and the Register methods
                // queue power-ups instead of starting them.
                playerSubStatus = PlayerSubStatus.Starting;
                Invoke("startFlying", 2f);
                break;
            case PlayerStatus.Playing:
                // Finishes any tween on the transform at once, so a leftover take-off move cannot
                // pull the player away from the position set below.
                transform.DOComplete(true);

                playerModelAnimator.SetBool("Knocked", false);
                playerModelAnimator.SetInteger("Status", 6);
                transform.position = Vector3.up * 5f;
                playerSubStatus = PlayerSubStatus.Normal;
                Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel];

                break;
            case PlayerStatus.Knocked:
                // Completes every running tween, camera shakes included, so their OnComplete
                // camera resets run before the knock-back and the camera move start.
                DOTween.CompleteAll(true);
                playerModel.transform.localEulerAngles = Vector3.zero;
                playerModelAnimator.SetLayerWeight(1, 0f);
                playerModelAnimator.SetBool("Knocked", true);

                transform.DOMove(Vector3.back * 4f, 1f);

                // Shakes the camera for 0.3 s, then moves it back and up to a fixed crash view
                // over 1 s.
                Sequence s = DOTween.Sequence();
                s.Append(Camera.main.transform.DOShakePosition(0.3f, 1.5f, 20, 90f , false));
                s.Append(Camera.main.transform.DOMove(new Vector3(0f, 1.5f, -9f), 1f));

                break;
        }
    }

    /// <summary>
    /// Swaps in the active character's model. The character id indexes playerPrefabs, so the array
    /// needs an entry for every id.
    /// </summary>
    public void SetPlayerModel()
    {
        if(playerModel != null)
        {
            Destroy(playerModel);
        }


        // Character 0 gets 4 lives, character 3 gets 5 and all others get 3; lifeCounter only
        // picks up the new value on the next reset.
        if(GameDatas.activePlayerID == 0)
        {
            MaxLifeNum = 4;
        }
        else if(GameDatas.activePlayerID == 3)
        {
            MaxLifeNum = 5;
        }
        else
        {
            MaxLifeNum = 3;
        }

        playerModel = Instantiate(playerPrefabs[GameDatas.activePlayerID]);

        playerModel.transform.parent = playerShell;
        playerModel.transform.localPosition = Vector3.zero;
        playerModel.transform.localEulerAngles = Vector3.zero;

        // Both components come from the new model; until these lines the fields still point at the
        // destroyed one.
        playerModelAnimator = playerModel.GetComponent<Animator>();

        playerRenderHandler = playerModel.GetComponent<PlayerMeshRenderHandler>();

        // Places the new model in its menu pose, which needs the playerModelAnimator set just
        // above.
        SetStatus(PlayerStatus.MainMenu);
    }

    /// <summary>
    /// Estimates the physical screen size: pixel sizes divided by dpi give inches, and a diagonal
    /// of 6 inches or more counts as a tablet. For 1080x1920 at 400 dpi that is 2.7 by 4.8 inches,
    /// a diagonal of about 5.5 inches, so a phone.
    /// </summary>
    bool IsTablet()
    {
        // Unity reports 0 when it cannot determine the dpi; dividing by it would give infinity, so
        // such screens count as phones.
        if (Screen.dpi == 0)
            return false;

        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        return diagonalInches >= 6;
    }

    /// <summary>
    /// Second take-off step: the player rises to height 5 in 2 s while the camera moves to its
    /// configured position, and play control begins only when the rise completes.
    /// </summary>
    void startFlying()
    {
        transform.DOMove(Vector3.up * 5f, 2f).OnComplete(PostStartFlying);
        Camera.main.transform.DOMove(GameDatas.instance.cameraPos[GameDatas.cameraPosLevel], 2f);


        playerModelAnimator.SetInteger("Status", 6);

    }

    /// <summary>
    /// Ends the Starting phase. Shows the teach button while fewer than 3 game-over menus have been
    /// seen and touch control is selected, then starts any power-ups queued during take-off.
    /// </summary>
    void PostStartFlying()
    {
        playerSubStatus = PlayerSubStatus.Normal;

        if(GameDatas.enterGameOverMenuCounter < 3 && GameDatas.controllerSetting == 0)
        {
            GameManager.instance.HudScreen.ShowTeachButton();
        }

        if(startSuperModeRegister)
        {
            startSuperModeRegister = false;
            EnterSuperMode();
        }

        if(startInvisibleModeRegister)
        {
            startInvisibleModeRegister = false;
            EnterInvisibleMode();
        }

        if(startDoubleCreditModeRegister)
        {
            startDoubleCreditModeRegister = false;
            EnterDoubleCreditMode();
        }

        if(startMagnetModeRegister)
        {
            startMagnetModeRegister = false;
            EnterMagnetMode();
        }
    }

    /// <summary>
    /// Starts super mode at once if play control is active, otherwise queues it for
    /// PostStartFlying; the other three Register methods follow the same rule.
    /// </summary>
    public void RegisterSuperMode()
    {
        if(playerSubStatus == PlayerSubStatus.Normal)
        {
            EnterSuperMode();
        }
        else
        {
            startSuperModeRegister = true;
        }
    }

    public void RegisterInvisibleMode()
    {
        if(playerSubStatus == PlayerSubStatus.Normal)
        {
            EnterInvisibleMode();
        }
        else
        {
            startInvisibleModeRegister = true;
        }
    }

    public void RegisterDoubleCreditMode()
    {
        if(playerSubStatus == PlayerSubStatus.Normal)
        {
            EnterDoubleCreditMode();
        }
        else
        {
            startDoubleCreditModeRegister = true;
        }
    }

    public void RegisterMagnetMode()
    {
        if(playerSubStatus == PlayerSubStatus.Normal)
        {
            EnterMagnetMode();
        }
        else
        {
            startMagnetModeRegister = true;
        }
    }

    /// <summary>
    /// Returns the steer input, negative for left and positive for right. Desktop uses the
    /// Horizontal axis; mobile uses the touch zones under controller setting 0 and scaled device
    /// tilt otherwise.
    /// </summary>
    private float GetSteerInput ()
    {
        if(!Application.isMobilePlatform)
        {
            return Input.GetAxis ("Horizontal");
        }
        else
        {
            if(GameDatas.controllerSetting == 0)
            {
                if (Input.touchCount > 0)
                {
                    // Only the first touch counts; a second finger is ignored.
                    Vector2 touchPos = Input.GetTouch(0).position;
                    if(leftTouchRect.Contains(touchPos))
                    {
                        return -1f;
                    }
                    else if(rightTouchRect.Contains(touchPos))
                    {
                        return 1f;
                    }
                    else
                    {
                        return 0f;
                    }


                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                // The value is not clamped: with sensitivity 4, a tilt of 0.3 g gives 1.2, so
                // steer and tilt can go past their full-lock values.
                return accelerometerSensitivity * Input.acceleration.x;
            }


        }
    }

    /// <summary>
    /// Eases speedFactor toward its target and sets speed to (base + 5 * level) * factor. For a
    /// tablet at level 2 that gives 90 at factor 1 and 117 at the dash cap of 1.3.
    /// </summary>
    void CalculateSpeed()
    {
        switch(playerSubStatus)
        {
            case PlayerSubStatus.Normal:
                if (dashingStatus)
                {
                    if(speedFactor < 1f)
                    {
                        // Below 1 the factor climbs at 1 per second with no clamp, so it can step
                        // slightly past 1 before the slower climb to 1.3 takes over.
                        speedFactor += 1f * Time.deltaTime;
                    }
                    else if(speedFactor < 1.3f)
                    {
                        speedFactor +=  0.3f * Time.deltaTime;

                        if(speedFactor >= 1.3f)
                        {
                            speedFactor = 1.3f;
                        }
                    }

                    // While dashing, steer is not multiplied by the factor as it is in the branch
                    // below.
                    speed = (MaxBaseSpeed + speedDelta * speedLevel) * speedFactor;
                }
                else
                {
                    if(speedFactor < 1f)
                    {
                        speedFactor +=  0.5f * Time.deltaTime;
                        if(speedFactor > 1f)
                        {
                            speedFactor = 1f;
                        }
                    }
                    else if(speedFactor > 1f)
                    {
                        // After a dash the factor falls from as high as 1.3 back to 1 at 0.5 per
                        // second, so the boost fades over about 0.6 s.
                        speedFactor -=  0.5f * Time.deltaTime;
                        if(speedFactor < 1f)
                        {
                            speedFactor = 1f;
                        }
                    }


                    speed = (MaxBaseSpeed + speedDelta * speedLevel) * speedFactor;
                    // Applies to this frame's lerped steer, so steering stays damped during the
                    // ramp-up from 0; once the factor reaches 1 it changes nothing.
                    steer *= speedFactor;
                }

                break;
            case PlayerSubStatus.Starting:
                if(speedFactor < 1f)
                {
                    speedFactor += 0.5f * Time.deltaTime;
                    if(speedFactor > 1f)
                    {
                        speedFactor = 1f;
                    }
                }

                speed = (MaxBaseSpeed + speedDelta * speedLevel) * speedFactor;
                // Take-off keeps the player level and straight while speed still builds.
                steer = 0; 
                tilt = 0;
                break;
        }


    }

    void MeltScreen()
    {
    }

    void StopDashAction()
    {
        playerModelAnimator.SetInteger("Status", 6);

    }

    /// <summary>
    /// Handles a hit on an NPC. It shakes the camera and snaps it back to its configured position,
    /// counts the hit, and pays double credits while dashing or in super mode. It can also unlock
    /// the achievement and show the dash button.
    /// </summary>
    public void HandlerNPCCollision(int bonusAmount)
    {
        Camera.main.DOShakePosition(0.3f, 0.5f, 30, 90f).OnComplete(()=> Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel]);

        crashSnowManSafeCounter++;
        crashSnowManCounter++;

        if(dashingStatus || superModeStatus)
        {
            GameManager.AwardCredits(bonusAmount * 2);
        }
        else
        {
            GameManager.AwardCredits(bonusAmount);
        }

        // achievement3 acts as a once-only flag, so the unlock and its message happen a single
        // time.
        if(GameDatas.achievement3 == 0)
        {
            if(crashSnowManSafeCounter >= 30)
            {
                GameDatas.achievement3 = 1;
                GameManager.ShowInfo("Newbie Crasher achieved", true);
                GooglePlayManager.Instance.UnlockAchievement(GameDatas.achievement3Str);
            }
        }

        // Shows the dash button once enough NPC hits have built up; after one button-started super
        // mode, for example, the threshold is 10.
        if(crashSnowManCounter >= enterDashModeLevelNum)
        {
            if(!GameManager.instance.HudScreen.GetDashButtonStatus())
            {
                GameManager.instance.HudScreen.SetDashButtonStatus(true);
            }
        }
    }

    /// <summary>
    /// Runs each playing frame after CalculateSpeed. A forward sphere cast checks for head-on
    /// obstacles, and only if it misses do side rays check for obstacles in the steer direction.
    /// </summary>
    void HandlerCollision()
    {
        // Set the distance to be covered
        float traveledDistance = 1.25f * Speed * Time.deltaTime;
        // This frame's full-lock steer speed; it stretches the side rays as far as a sideways move
        // could carry the player.
        float speedOffset = (MaxBaseSteerSpeed + steerDelta * speedLevel) * speedFactor;

        float radius = collisionRadius;
        RaycastHit hit;
            // The cast starts one radius behind the player, because a sphere cast does not report
            // colliders it already overlaps at its start. It reaches 1.25 times this frame's
            // travel plus two radii plus 2 units; at speed 90, 60 fps and radius 0.5 that is 1.875
            // + 1 + 2 = 4.875.
            if (Physics.SphereCast(transform.position - radius * Vector3.forward, collisionRadius, Vector3.forward, out hit, traveledDistance + 2 * radius + 2f, collisionCheckLayers))
            { 

                // In super mode the shield breaks obstacles without costing a life.
                if(superModeStatus)
                {
                    if(hit.collider.gameObject.layer == obstacleLayer)
                    {
                        // An Obstacle-layer collider is a whole obstacle: it is detached and
                        // returned to its pool, and a particle effect is spawned and despawned
                        // after 2 s.
                        hit.collider.transform.parent = null;
                        PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(hit.collider.transform);

                        Transform poolInstance = PathologicalGames.PoolManager.Pools["Particles"].Spawn(shieldCollisionParticles, transform.position, Quaternion.identity);

                        PathologicalGames.PoolManager.Pools["Particles"].Despawn(poolInstance, 2f);

                        GameManager.PlaySoundFX("iceCrash");

                    }
                    else if(hit.collider.gameObject.layer == childObstacleLayer)
                    {
                        // A ChildObstacle collider belongs to a pooled parent, so the parent is
                        // detached and despawned instead.
                        hit.collider.transform.parent.parent = null;

                        PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(hit.collider.transform.parent);

                        Transform poolInstance = PathologicalGames.PoolManager.Pools["Particles"].Spawn(shieldCollisionParticles, transform.position, Quaternion.identity);

                        PathologicalGames.PoolManager.Pools["Particles"].Despawn(poolInstance, 2f);

                        GameManager.PlaySoundFX("iceCrash");
                    }

                           
                }
                else
                {
                    // While invisible, the player passes through obstacles with no effect and the
                    // obstacles stay in place.
                    if(!invisibaleStatus)
                    {
                        lifeCounter--;

                        if(lifeCounter < 0)
                        {
                            // Crash: crashed makes Speed report 0, and the CancelInvoke below
                            // stops every mode timer, so the HUD icons are turned off here by
                            // hand.
                            crashed = true;
                            steer = 0;

                            Transform poolInstance = PathologicalGames.PoolManager.Pools["Particles"].Spawn(collisionParticles, transform.position, Quaternion.identity);

                            PathologicalGames.PoolManager.Pools["Particles"].Despawn(poolInstance, 2f);

                            GameManager.PlaySoundFX("BodyImpactWall");
                            GameManager.PlaySoundFX("playerFallDown");

                            SetStatus(PlayerStatus.Knocked);

                            CancelInvoke();

                            GameManager.instance.HudScreen.SetSuperModeIconStatus(false);
                            GameManager.instance.HudScreen.SetInvisibleModeIconStatus(false);
                            GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(false);
                            GameManager.instance.HudScreen.SetMagnetModeIconStatus(false);

                            GameManager.OnQueryRelive();

                        }
                        else
                        {
                            // Non-fatal hit: freezes the screen for meltTime, updates the lives
                            // bar and plays a hit animation, then returns to flying after 0.5 s.
                            GameManager.ShowFrozenScreen(crashSnowManCounter, meltTime);

                            GameManager.instance.HudScreen.SetLivesBarStatus(lifeCounter);

                            Camera.main.DOShakePosition(0.3f, 1f, 30, 90f).OnComplete(()=> Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel]);

                            playerModelAnimator.SetInteger("Status", 8);

                            Invoke("ResumeFromKnocked", 0.5f);

                            // The hit obstacle is despawned so that the next frame's cast does not
                            // hit it again and take another life.
                            if(hit.collider.gameObject.layer == obstacleLayer)
                            {
                                hit.collider.transform.parent = null;
                                PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(hit.collider.transform);

                                Transform poolInstance = PathologicalGames.PoolManager.Pools["Particles"].Spawn(shieldCollisionParticles, transform.position, Quaternion.identity);
                                PathologicalGames.PoolManager.Pools["Particles"].Despawn(poolInstance, 2f);

                                GameManager.PlaySoundFX("Wounded");

                                GameManager.PlaySoundFX("iceCrash");

                            }
                            else if(hit.collider.gameObject.layer == childObstacleLayer)
                            {
                                hit.collider.transform.parent.parent = null;

                                PathologicalGames.PoolManager.Pools["Obstacles"].Despawn(hit.collider.transform.parent);

                                Transform poolInstance =  PathologicalGames.PoolManager.Pools["Particles"].Spawn(shieldCollisionParticles, transform.position, Quaternion.identity);
                                PathologicalGames.PoolManager.Pools["Particles"].Despawn(poolInstance, 2f);

                                GameManager.PlaySoundFX("Wounded");
                                GameManager.PlaySoundFX("iceCrash");

                            }


                        }
                    }


                    
                }
            }
		else if (Physics.Raycast (transform.position, Vector3.right, out hit, collisionRadius + 1.25f*speedOffset*Time.deltaTime, collisionCheckLayers))
        { //Turn dir right and rightwall
            // The right-side ray reaches as far as this frame's sideways move. Steering right into
            // an obstacle turns steer into minus half its value (20 becomes -10), a bounce back; a
            // leftward steer is left alone.
            if(!invisibaleStatus)
            {
                if(hit.collider.gameObject.layer == obstacleLayer || hit.collider.gameObject.layer == childObstacleLayer)
                {
                    if(steer > 0f)
                        steer = -steer/2;

                    Camera.main.DOShakePosition(0.2f, 0.05f, 30, 90f).OnComplete(()=> Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel]);

                    // Eases tilt back toward level instead of following the steer input. A side
                    // hit costs no life, and the obstacle stays.
                    tilt = Mathf.Lerp(tilt, 0, tiltSpeed*Time.deltaTime);
                    Vector3 eulerAngle = transform.eulerAngles;
                    eulerAngle.z = tilt;
                    transform.eulerAngles = eulerAngle;

                    GameManager.PlaySoundFX("HitWall");

				}
			}
		}
        else if (Physics.Raycast (transform.position, Vector3.left, out hit, collisionRadius + 1.25f*speedOffset*Time.deltaTime, collisionCheckLayers))
        { //Turn dir left and leftwall
            // Mirror of the right-side check: only a leftward steer, below 0, is reversed and
            // halved.
            if(!invisibaleStatus)
            {
                if(hit.collider.gameObject.layer == obstacleLayer || hit.collider.gameObject.layer == childObstacleLayer)
                {
                    if(steer < 0f)
                        steer = -steer/2;

                    Camera.main.DOShakePosition(0.2f, 0.05f, 30, 90f).OnComplete(()=> Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel]);

                    tilt = Mathf.Lerp(tilt, 0, tiltSpeed*Time.deltaTime);
                    Vector3 eulerAngle = transform.eulerAngles;
                    eulerAngle.z = tilt;
                    transform.eulerAngles = eulerAngle;

                    GameManager.PlaySoundFX("HitWall");

				}
			}
		}
    }

    /// <summary>
    /// Invoked 0.5 s after a non-fatal hit to return the animator to flying.
    /// </summary>
    private void ResumeFromKnocked()
    {
        playerModelAnimator.SetInteger("Status", 6);
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.J))
        {
            GameManager.ShowInfo("new record", true);
        }

        // Calculate the current car speed
        if(GameManager.CurrentState == GameManager.GameState.Playing)
        {
            // When set from outside, the camera snaps to the current camera position level once,
            // on the next playing frame.
            if(changeCameraPos)
            {
                Camera.main.transform.position = GameDatas.instance.cameraPos[GameDatas.cameraPosLevel];

                changeCameraPos = false;
            }

            float steerInput = GetSteerInput();
            // Steer eases toward input times full-lock speed; at 60 fps with tiltSpeed 10, each
            // frame closes about a sixth of the gap.
            float maxSteer = (MaxBaseSteerSpeed + steerDelta * speedLevel) * speedFactor;
            steer = Mathf.Lerp(steer, maxSteer * steerInput, tiltSpeed*Time.deltaTime);
            float horizontalDirection = -steerInput;
            // Tilt leans opposite to the steer input: full right input gives -30 degrees around z.
            float maxTiltAngle = horizontalDirection * tiltAngle;
            tilt = Mathf.Lerp(tilt, maxTiltAngle, tiltSpeed*Time.deltaTime);
       		Vector3 eulerAngle = transform.eulerAngles;
            eulerAngle.z = tilt;
       		transform.eulerAngles = eulerAngle;

            // Speed is computed after steer, so its factor damping acts on this frame's steer, and
            // before the collision check, so the cast length uses this frame's speed.
            CalculateSpeed();
            if(dashingStatus)
            {
                HandlerDashStatus();
            }
            HandlerCollision();


        }
    }



    /// <summary>
    /// Turns invisibility on for 10 s plus 2 s per shop level, swaps the model to the invisible
    /// material and schedules the icon flick 3 s before the time ends. Calling it again restarts
    /// the full duration.
    /// </summary>
    public void EnterInvisibleMode()
    {
        CancelInvoke("FlickInvisibleModeIcon");
        invisibleModeIconFlickCounter = 0;

        invisibaleStatus = true;

        invisibleTimer = maxInvisibleTime + GameDatas.shopInvisibleModeLevel * 2;

        playerRenderHandler.SetNewMat(invisibleMat);


        GameManager.instance.HudScreen.SetInvisibleModeIconStatus(true);

        Invoke("FlickInvisibleModeIcon", invisibleTimer - 3f);
    }

    /// <summary>
    /// Toggles the icon every 0.35 s, off on odd counts and on on even ones, and the eleventh call
    /// ends the mode. With shop level 2 the flick starts at 11 s and the mode ends at 11 + 10 *
    /// 0.35 = 14.5 s.
    /// </summary>
    void FlickInvisibleModeIcon()
    {

        invisibleModeIconFlickCounter++;

        if(invisibleModeIconFlickCounter > 10)
        {
            CancelInvoke("FlickInvisibleModeIcon");

            GameManager.instance.HudScreen.SetInvisibleModeIconStatus(false);
            ExitInvisibleMode();
        }
        else
        {
            if(invisibleModeIconFlickCounter % 2 == 1)
            {
                GameManager.instance.HudScreen.SetInvisibleModeIconStatus(false);
            }
            else
            {
                GameManager.instance.HudScreen.SetInvisibleModeIconStatus(true);
            }

            Invoke("FlickInvisibleModeIcon", 0.35f);
        }

    }

    void ExitInvisibleMode()
    {
        invisibaleStatus = false;

        playerRenderHandler.SetNormalMat();
    }

    /// <summary>
    /// Follows the same timing scheme as invisible mode, with the magnet shop level; only the flag
    /// changes here, with no visuals.
    /// </summary>
    public void EnterMagnetMode()
    {
        magnetOnStatus = true;
        magnetModeIconFlickCounter = 0;

        CancelInvoke("FlickMagnetModeIcon");

        // The magnet's duration grows with the magnet shop level: 10 s plus 2 s per level.
        magnetTimer = maxMagnetTime + GameDatas.shopMagnetModeLevel * 2;

        GameManager.instance.HudScreen.SetMagnetModeIconStatus(true);

        Invoke("FlickMagnetModeIcon", magnetTimer - 3f);


    }

    void FlickMagnetModeIcon()
    {

        magnetModeIconFlickCounter++;

        if(magnetModeIconFlickCounter > 10)
        {
            CancelInvoke("FlickMagnetModeIcon");

            GameManager.instance.HudScreen.SetMagnetModeIconStatus(false);
            ExitMagnetMode();
        }
        else
        {
            if(magnetModeIconFlickCounter % 2 == 1)
            {
                GameManager.instance.HudScreen.SetMagnetModeIconStatus(false);
            }
            else
            {
                GameManager.instance.HudScreen.SetMagnetModeIconStatus(true);
            }

            Invoke("FlickMagnetModeIcon", 0.35f);
        }


    }

    void ExitMagnetMode()
    {
        magnetOnStatus = false;
    }

    /// <summary>
    /// Follows the same timing scheme, with the double-credit shop level.
    /// </summary>
    public void EnterDoubleCreditMode()
    {
        doubleCreditStatus = true;


        CancelInvoke("FlickDoubleCreditModeIcon");
        doubleCreditModeIconFlickCounter = 0;

        doubleCreditTimer = maxDoubleCreditTime + GameDatas.shopDoubleCreditModeLevel * 2;

        GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(true);

        Invoke("FlickDoubleCreditModeIcon", doubleCreditTimer - 3f);
       
    }

    void FlickDoubleCreditModeIcon()
    {

        doubleCreditModeIconFlickCounter++;

        if(doubleCreditModeIconFlickCounter > 10)
        {
            CancelInvoke("FlickDoubleCreditModeIcon");

            GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(false);
            ExitDoubleCreditMode();
        }
        else
        {
            if(doubleCreditModeIconFlickCounter % 2 == 1)
            {
                GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(false);
            }
            else
            {
                GameManager.instance.HudScreen.SetDoubleCreditModeIconStatus(true);
            }

            Invoke("FlickDoubleCreditModeIcon", 0.35f);
        }


    }

    void ExitDoubleCreditMode()
    {
        doubleCreditStatus = false;
    }



    /// <summary>
    /// Starts a dash: raises the shield, hides the dash button, resets the dash clock and plays the
    /// dash animation. Update calls HandlerDashStatus each frame while dashingStatus holds.
    /// </summary>
    public void EnterDashingMode()
    {
        dashingStatus = true;

        shield.SetActive(true);

        GameManager.instance.HudScreen.SetDashButtonStatus(false);

        playerDashSubStatus = PlayerDashSubStatus.SpeedUp;
        dashTimer = 0f;

        playerModelAnimator.SetInteger("Status", 10);

        GameManager.PlaySoundFX("ShieldOn");
    }



    /// <summary>
    /// Advances the dash clock. Past 1 s the sub status is Peaking; past totalDashTime minus 1 (2
    /// s) ExitDashingMode runs and clears dashingStatus, so Update stops calling this.
    /// </summary>
    public void HandlerDashStatus()
    {
        dashTimer += Time.deltaTime;

        if(dashTimer > 1f && dashTimer < (totalDashTime - 1f))
        {
            playerDashSubStatus = PlayerDashSubStatus.Peaking;
        }
        else if(dashTimer > (totalDashTime - 1f) && dashTimer < totalDashTime)
        {
            playerDashSubStatus = PlayerDashSubStatus.None;
            ExitDashingMode();
        }
        else if(dashTimer > totalDashTime)
        {
            playerDashSubStatus = PlayerDashSubStatus.SlowDown;
        }


    }

    /// <summary>
    /// Drops the shield and shows the dash button again; CalculateSpeed then eases speedFactor back
    /// from its dash value.
    /// </summary>
    public void ExitDashingMode()
    {
        dashingStatus = false;

        shield.SetActive(false);

        GameManager.instance.HudScreen.SetDashButtonStatus(true);

        playerModelAnimator.SetInteger("Status", 6);
    }

    /// <summary>
    /// Super mode started from the HUD button. Unlike EnterSuperMode, it hides the dash button,
    /// clears the NPC hit count and raises the dash threshold by 5, up to enterSuperModeMaxNum.
    /// </summary>
    public void EnterSuperModeButtonPressed()
    {
        superModeButtonPressing = true;


        superModeStatus = true;

        GameManager.instance.HudScreen.SetDashButtonStatus(false);
        crashSnowManCounter = 0;

        // With a cap of 20, for example, the threshold runs 5, 10, 15, 20 and then stays at 20.
        enterDashModeLevelNum = ((enterDashModeLevelNum + 5) < GameDatas.enterSuperModeMaxNum)? (enterDashModeLevelNum + 5) : GameDatas.enterSuperModeMaxNum;

        shield.SetActive(true);

        CancelInvoke("FlickSuperModeIcon");

        playerModelAnimator.SetInteger("Status", 10);

        // Character 1 gets a larger shield particle size: 6 against 2.5.
        if(GameDatas.activePlayerID == 1)
        {
            shieldPartical.startSize = 6f;
        }
        else
        {
            shieldPartical.startSize = 2.5f;
        }
        shieldPartical.gameObject.SetActive(true);

        GameManager.PlaySoundFX("ShieldOn");

        superModeIconFlickCounter = 0;


        GameManager.instance.HudScreen.SetSuperModeIconStatus(true);

        superModeTimer = maxSuperModeTime + GameDatas.shopSuperModeLevel * 2;

        Invoke("FlickSuperModeIcon", superModeTimer - 3f);


    }

    /// <summary>
    /// Super mode from a pickup or a relive: turns on the shield, particles and icon for 10 s plus
    /// 2 s per shop level, and the flick starts 3 s before the end. A second call restarts the
    /// time.
    /// </summary>
    public void EnterSuperMode()
    {
        superModeStatus = true;

        shield.SetActive(true);

        CancelInvoke("FlickSuperModeIcon");
        superModeIconFlickCounter = 0;


        playerModelAnimator.SetInteger("Status", 10);

        if(GameDatas.activePlayerID == 1)
        {
            shieldPartical.startSize = 6f;
        }
        else
        {
            shieldPartical.startSize = 2.5f;
        }
        shieldPartical.gameObject.SetActive(true);

        GameManager.PlaySoundFX("ShieldOn");

        superModeIconFlickCounter = 0;


        GameManager.instance.HudScreen.SetSuperModeIconStatus(true);

        superModeTimer = maxSuperModeTime + GameDatas.shopSuperModeLevel * 2;

        Invoke("FlickSuperModeIcon", superModeTimer - 3f);
    }

    /// <summary>
    /// Follows the same flick pattern as the other modes; the eleventh call removes the shield and
    /// returns the animator to flying.
    /// </summary>
    void FlickSuperModeIcon()
    {
        superModeIconFlickCounter++;

        if(superModeIconFlickCounter > 10)
        {
            CancelInvoke("FlickSuperModeIcon");

            GameManager.instance.HudScreen.SetSuperModeIconStatus(false);
            ResetSuperModeEffect();
            playerModelAnimator.SetInteger("Status", 6);
        }
        else
        {
            if(superModeIconFlickCounter % 2 == 1)
            {
                GameManager.instance.HudScreen.SetSuperModeIconStatus(false);
            }
            else
            {
                GameManager.instance.HudScreen.SetSuperModeIconStatus(true);
            }

            Invoke("FlickSuperModeIcon", 0.35f);
        }

    }


    /// <summary>
    /// Clears the super mode flag and its visuals. Both reset paths call it too, and it then hides
    /// the shield even when no mode was on.
    /// </summary>
    private void ResetSuperModeEffect()
    {
        superModeStatus = false;

        shieldPartical.gameObject.SetActive(false);
        shield.SetActive(false);

        // Hits counted during a button-started super mode do not carry over toward the next dash
        // button.
        if(superModeButtonPressing == true)
        {
            superModeButtonPressing = false;
            crashSnowManCounter = 0;
        }

    }

    /// <summary>
    /// Restores the normal material; the callers clear invisibaleStatus themselves.
    /// </summary>
    private void ResetInvisibleEffect()
    {
        playerRenderHandler.SetNormalMat();
    }

    /// <summary>
    /// Adds a life, up to MaxLifeNum. The HUD pickup effect shows only when a life is actually
    /// gained, and pickups at full lives are clamped away.
    /// </summary>
    public void AddOneLife()
    {
        if(lifeCounter < MaxLifeNum)
        {
            GameManager.instance.HudScreen.ShowPickLifeEffect(lifeCounter+1);
        }

        lifeCounter++;

        if(lifeCounter > MaxLifeNum)
        {
            lifeCounter = MaxLifeNum;
        }
    }

    /// <summary>
    /// Draws the collision radius as a wire sphere in the editor while the object is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
    	Gizmos.color = Color.green;
    	Gizmos.DrawWireSphere(transform.position, collisionRadius);
    }
}
