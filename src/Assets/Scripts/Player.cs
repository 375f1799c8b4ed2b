/*
 * Runs a 2D platform runner whose movement is integrated by hand. FixedUpdate advances a private
 * velocity with custom gravity, using the current State to choose the path. Update reads taps,
 * swipes or arrow keys and turns them into jumps, slides, kicks, wall jumps and cannon boosts.
 * Child colliders report contacts through CollisionEnter, CollisionStay and CollisionExit, which
 * switch the State and attach the player to ledges, walls, ziplines, poles and cannons. Pickups
 * since the last checkpoint sit in unbanked lists so Respawn can restore them, while Checkpoint
 * stores the respawn point and direction. LevelManager, AudioManager, PlayerManager and
 * TrackingCamera statics are shared throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Facebook.Unity;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start to whichever Player reaches that point last; a "Player Skin" object
    /// returns before that assignment, so a skin preview never becomes the instance.
    /// </summary>
    public static Player instance = null;

    /// <summary>
    /// The movement mode that decides which branch FixedUpdate, TapLogic, SwipeLogic and the swipe
    /// handlers take. Cannon is set while sitting in a cannon, Fired after it shoots, and Boosting
    /// for the short dash that a sideways swipe starts from Fired.
    /// </summary>
    public enum State
    {
        Running, Falling, Hanging, Scaling, Sliding, Kicking, Swinging, Cannon, Fired, Boosting
    }

    /// <summary>
    /// Target horizontal speed in units per second. MaintainSpeed accelerates toward it, a Speed Up
    /// pickup sets it to 10, riding a zipline against its direction shrinks it each step, and
    /// Respawn restores startingSpeed.
    /// </summary>
    public float speed = 7f;
    /// <summary>
    /// Horizontal acceleration per second applied by MaintainSpeed; from rest at speed 7 the player
    /// reaches full speed in 7 / 20 = 0.35 s.
    /// </summary>
    private float acc = 20;
    /// <summary>
    /// Vertical acceleration added to velocity.y each physics step. A Low Gravity pickup sets -10,
    /// and checkpoints and Respawn restore -27; Scale and DownSwipe test worldGravity &gt; -27 to
    /// relax their conditions while gravity is low.
    /// </summary>
    private float worldGravity = -27f;
    /// <summary>
    /// Gravity stops being added once velocity.y is at or below -20, and every step spent at that
    /// cap counts toward fallTime. From a standstill at -27 gravity the cap is reached after about
    /// 0.74 s.
    /// </summary>
    private float maxFallSpeed = -20;
    /// <summary>
    /// Upward velocity a normal jump starts with; weak jumps use 0.75 of it (7.125) and
    /// JumpFromPole uses 0.9 (8.55).
    /// </summary>
    private float jumpHeight = 9.5f;
    /// <summary>
    /// Copy of speed taken in Start. Respawn and zipline jumps restore speed from it, and
    /// FixedUpdate scales animation speed by startingSpeed / speed.
    /// </summary>
    private float startingSpeed;
    /// <summary>
    /// Gap from a floor top to the player's pivot when grounded. Spawn and checkpoint placement use
    /// 0.9 of it (0.495) above a raycast hit, and a head bump against a Base uses 1 or 1.5 of it.
    /// </summary>
    private float height = 0.55f;
    /// <summary>
    /// Offset from a side block's position used when snapping against a wall; while sliding, half
    /// of it is applied on the other side of the block.
    /// </summary>
    private float width = 0.1f;
    /// <summary>
    /// Counts physics steps since Start; FixedUpdate does nothing past this point until it reaches
    /// 5, giving a fresh spawn a few steps to settle.
    /// </summary>
    private int frame = 0;
    /// <summary>
    /// The player's own velocity, integrated into transform.position each step; rb is not used for
    /// movement, only repositioned by GotoNextCheckpoint.
    /// </summary>
    private Vector2 velocity = Vector2.zero;
    /// <summary>
    /// Absolute scale magnitude read from the transform in Start; SetDirection multiplies it by +1
    /// or -1 to mirror the sprite.
    /// </summary>
    public float size = 0.5f;
    /// <summary>
    /// Downward slide speed on a wall before gameSpeed is applied: -0.75, or five times that
    /// (-3.75) after a double tap sets scaleSpeedDouble.
    /// </summary>
    private float scaleSpeed = -0.75f;

    /// <summary>
    /// Facing and running sign, +1 or -1. SetDirection rejects any other value and mirrors the
    /// transform to match.
    /// </summary>
    public int direction = 1;
    public Vector2 startPoint;
    /// <summary>
    /// Respawn position, set from the grounded start in Start and from collected checkpoints;
    /// Respawn assigns it to localPosition after reparenting under "Stage".
    /// </summary>
    public Vector2 checkPoint;
    public int checkPointDirection = 1;
    /// <summary>
    /// Number of the next checkpoint to skip to: the collected checkpoint's number plus one, which
    /// GotoNextCheckpoint searches for.
    /// </summary>
    private int currentCheckPoint;
    private bool scaleSpeedDouble;

    /// <summary>
    /// Time spent at or below maxFallSpeed; once it reaches fallTime (1 s) Run kills the player.
    /// Landing, grabbing a pole or entering a cannon resets it.
    /// </summary>
    private float fallingFor = 0;
    private float fallTime = 1f;
    public State currentState = State.Falling;
    /// <summary>
    /// Set when the feet leave a Top. If no new floor contact clears it within 0.1 s, Run switches
    /// Running or Sliding to Falling, so crossing from one floor collider to the next does not drop
    /// the player into a fall.
    /// </summary>
    private bool fallingPending;
    private float pendingTime;
    /// <summary>
    /// Seconds since the hands left a wall side; Update calls Unscale once it passes 0.25 s. Every
    /// Scale call clears scaleDismountPending, so the timer only runs while no wall is touched.
    /// </summary>
    private float scaleDismount;
    private bool scaleDismountPending = true;
    /// <summary>
    /// Requested snap against the wall block the body touched, done at the start of the next
    /// physics step. A floor under the same parent as that block cancels it, so standing on a block
    /// does not snap against that block's own sides.
    /// </summary>
    private bool snapToSidePending;
    private GameObject snapToSideBlock;

    /// <summary>
    /// Floor colliders the feet currently stand on, compared by parent with snapToSideBlock to
    /// cancel wall snaps; Respawn replaces the list.
    /// </summary>
    private List<GameObject> currentFloorBlocks;

    /// <summary>
    /// Input buffer: a swipe that fails stores its direction here and sets trialFrames to
    /// trialLength (8), and Update repeats that swipe each frame until one succeeds or the count
    /// runs out.
    /// </summary>
    private string swipeTrialing;
    private uint trialFrames = 0;
    /// <summary>
    /// Physics steps since the last landing, fall start or zipline step, incremented by Run. Jump
    /// and DownSwipe still act while it is below 2, giving a short grace window right after leaving
    /// the ground.
    /// </summary>
    private uint landedLastFrame = 2;
    private uint landedThreshhold = 3;
    private uint trialLength = 8;
    /// <summary>
    /// Set by GotoNextCheckpoint so the tap that triggered the skip is ignored by TapLogic; Update
    /// clears it at the end of every frame.
    /// </summary>
    private bool justSkipped;
    /// <summary>
    /// While true, MaintainSpeed leaves velocity.x alone, so launches from poles, cannons and
    /// boosts keep their momentum until a landing, wall, ledge or checkpoint turn clears it.
    /// </summary>
    private bool lockedXVelocity;
    /// <summary>
    /// Horizontal velocity smoothed in Update; HangTo uses it to tell a sideways grab from a
    /// vertical one after velocity has already been zeroed.
    /// </summary>
    private float xVelocityLerp;

    /// <summary>
    /// The active slow-motion or tutorial trigger. While set, only the swipe handler whose
    /// direction matches it runs, and that handler restores targetGameSpeed to 1 and clears it.
    /// </summary>
    public SlowMo currentSlowMo;

    /// <summary>
    /// Press duration and gap timer plus release count used by GetDoubleTap; two quick taps while
    /// scaling speed up the wall slide.
    /// </summary>
    private float tapDownTime;
    private int successiveTaps;

    /// <summary>
    /// Where the player hangs relative to a ledge; the x part is multiplied by direction so it
    /// mirrors with facing.
    /// </summary>
    private Vector3 hangOffset = new Vector3(-0.05f, -0.45f, 0f);
    /// <summary>
    /// Offset from the exact hang spot that Update decays toward zero, so grabbing a ledge eases
    /// into place instead of snapping.
    /// </summary>
    private Vector3 hangLerp = Vector3.zero;
    /// <summary>
    /// Horizontal offset from the wall while scaling, multiplied by direction.
    /// </summary>
    private Vector3 scaleOffset = new Vector3(-0.15f, 0f, 0f);
    /// <summary>
    /// Respawn copies firstScaleSaved back into firstScale.
    /// </summary>
    private int firstScale = 0;
    private int firstScaleSaved = 0;

    /// <summary>
    /// Coins and pickups taken since the last checkpoint. Respawn reactivates them, and collecting
    /// a checkpoint replaces the lists so those pickups become permanent.
    /// </summary>
    private List<GameObject> unbankedCoins = new List<GameObject>();
    private List<GameObject> unbankedItems = new List<GameObject>();

    /// <summary>
    /// Step length computed in FixedUpdate from Time.fixedTime differences and used by Run,
    /// MaintainSpeed and the wall and zipline movement.
    /// </summary>
    private float deltaTime;
    private float lastDeltaTime;
    private float tutorialTime;

    /// <summary>
    /// Attachment targets. Moving returns true only while currentHang, currentScale,
    /// currentZipline, currentPole and currentCannon are all null.
    /// </summary>
    private GameObject currentHang;
    private GameObject currentScale;
    /// <summary>
    /// The wall last left and the x of its near edge. Scale refuses to regrab that object or any
    /// wall whose near edge is within 0.25 of lastScaleX.
    /// </summary>
    private GameObject lastScale;
    private float lastScaleX;
    private GameObject currentZipline;
    private GameObject currentPole;
    /// <summary>
    /// The pole last left; GrabPole will not reattach to it until a landing, wall grab or
    /// turnaround clears it.
    /// </summary>
    private GameObject lastPole;
    private GameObject currentCannon;

    /// <summary>
    /// Child trigger colliders assigned in the scene; the Collision methods tell contacts apart by
    /// which of these four reported them.
    /// </summary>
    public BoxCollider2D head, feet, body, hands;
    public Rigidbody2D rb;
    /// <summary>
    /// ani animates the body; aniB animates the "Bounds" child and is set to a Bounds_* clip by
    /// SetAnimation for each pose.
    /// </summary>
    private Animator ani, aniB;
    public int playerSkin;
    public Sprite[] deathLines;
    public GameObject deathParticles;
    public ParticleSystem sparkParticles;
    public ParticleSystem speedParticles;
    public ParticleSystem gravParticles;
    public ParticleSystem firedParticles;
    /// <summary>
    /// Emission modules of the fired particle system and its first child, toggled on while Fired
    /// and always left on for skin 8.
    /// </summary>
    private ParticleSystem.EmissionModule firedParticlesEmission;
    private ParticleSystem.EmissionModule smokeParticlesEmission;
    public GameObject coinParticles;
    /// <summary>
    /// Every object tagged "Respawning Item" when Start runs; RespawnAllItems and StoreAllItems
    /// call into them by name.
    /// </summary>
    private GameObject[] allRespawningItems;
    public GameObject tutorial;
    public GameObject[] arrowkeys;

    private bool footstepOne = true;

    private List<Sprite> skinSprites = new List<Sprite>();

    public static int setSkin;

    /// <summary>
    /// Applied to the main camera's culling mask in Start.
    /// </summary>
    public LayerMask mainCameraMask;
    public SpriteRenderer[] playerSpriteRenderers;

    /// <summary>
    /// Layers hit by the ground raycasts in SetPositionToGround and Checkpoint.
    /// </summary>
    public LayerMask raycastLayer;

    /// <summary>
    /// The marathon countdown UI while it is showing; both update loops return early while it is
    /// non-null.
    /// </summary>
    private GameObject countdown;

    // Use this for initialization
    void Start()
    {
        // An object named "Player Skin" only shows a skin: it pauses the game, publishes its skin
        // index and stops before any physics or level setup.
        if (name == "Player Skin")
        {
            LevelManager.gamePaused = true;
            PlayerManager.skin = playerSkin;
            Debug.Log(PlayerManager.skin);

            SetSkin();

            return;
        }
        // This variant plays its own stand-up clip and later follows the scripted path at the top
        // of FixedUpdate instead of player control.
        if(name == "Scene Player Self Animating")
        {
            GetComponent<Animator>().Play("Player_Stand Up");
        }

        rb = GetComponent<Rigidbody2D>();
        ani = GetComponent<Animator>();
        aniB = transform.Find("Bounds").GetComponent<Animator>();


        size = Mathf.Abs(transform.localScale.x); //Gets size of player from scale set in Unity


        // The sign of the scene's x scale sets the starting direction, so a level can start the
        // player facing left with a negative scale.
        SetDirection(Mathf.RoundToInt(Mathf.Sign(transform.localScale.x)));




        // In cutscenes the player starts at rest; otherwise it starts at full speed in its facing
        // direction.
        if (LevelManager.instance.cutscene) {
            velocity = new Vector2(0f, 0f);
        }
        else {
            velocity = new Vector2(speed * direction, 0);
        }
        startingSpeed = speed;
        if (name != "Scene Player Self Animating") { SetPositionToGround(); }

        // The grounded start position becomes both start and first checkpoint, so dying before any
        // checkpoint respawns here.
        startPoint = checkPoint = transform.localPosition;
        checkPointDirection = direction;
        Debug.Log("New checkpoint: " + checkPoint);

        LevelManager.instance.PlayerCheckpoint(transform.position);

        LevelManager.instance.player = this;
        // Only items active with this tag at Start are cached, so respawn and snapshot calls reach
        // no later-created items.
        allRespawningItems = GameObject.FindGameObjectsWithTag("Respawning Item");
        currentFloorBlocks = new List<GameObject>();

        instance = this;

        LevelManager.targetGameSpeed = LevelManager.gameSpeed = 1;
        tutorial = GameObject.Find("Tutorial");

        LoadParticles();
        // All ambient emissions start at zero; Update and the collision handlers turn sparks on
        // only in the states that need them.
        sparkParticles.emissionRate = speedParticles.emissionRate = gravParticles.emissionRate = sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;

        Camera.main.cullingMask = mainCameraMask;

        Spawn();
    }

    /// <summary>
    /// Casts up to 3 units straight down on raycastLayer; on a hit it stands the player 0.9 *
    /// height above the hit point and starts the run animation, and with no hit position and state
    /// are left unchanged.
    /// </summary>
    private void SetPositionToGround()
    {
        Debug.DrawRay(transform.position, Vector3.down, Color.green);
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 3, raycastLayer);

        if (hit.collider != null)
        {
            Debug.Log("Set to ground");
            Debug.Log("Position: " + transform.localPosition);
            Debug.Log("Checkpoint: " + checkPoint);

            transform.position = new Vector2(hit.point.x, hit.point.y + (height * 0.9f));
            currentState = State.Running;
            ani.Play("Player_Run", 0, 0);

            SetAnimation("Running");
        }
    }

    /// <summary>
    /// Applies the skin and animation layer, then shows the stage title, the marathon countdown or
    /// the spawn effect, depending on the scene and mode.
    /// </summary>
    private void Spawn()
    {
        SetSkin();
        SetAnimationLayer();

        // The title is skipped for the two named stages, cutscenes and marathon mode.
        if (Application.loadedLevelName != "Bonus Stage I" && Application.loadedLevelName != "The Vexation" && !LevelManager.instance.cutscene && !LevelManager.marathonMode)
        {
            GameObject stageTextPrefab = Resources.Load<GameObject>("Stage Text");
            GameObject stageText = Instantiate(stageTextPrefab, new Vector3(transform.position.x, 2.2f, 0), transform.rotation);
            Sprite[] stageTexts;

            // Expects the scene name to be five characters followed by the stage number, and
            // int.Parse throws otherwise. "Stage12" gives 12, which falls in the second band (8 to
            // 15) and uses sprite 12 % 8 = 4 of that sheet.
            int stageIndex = int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5));
            if (stageIndex < 8)
            {
                stageTexts = Resources.LoadAll<Sprite>("Stage Texts1-8");
            }
            else if (stageIndex < 16)
            {
                stageTexts = Resources.LoadAll<Sprite>("Stage Texts9-16");
            }
            else if (stageIndex < 24)
            {
                stageTexts = Resources.LoadAll<Sprite>("Stage Texts17-24");
            }
            else if (stageIndex < 32)
            {
                stageTexts = Resources.LoadAll<Sprite>("Stage Texts25-32");
            }
            else
            {
                stageTexts = Resources.LoadAll<Sprite>("Stage Texts33-36");
            }

            stageText.GetComponent<SpriteRenderer>().sprite = stageTexts[stageIndex % 8];
        }
        // Only the first marathon stage shows the countdown; the game stays paused until
        // EndCountdown runs after 3 s or a press skips it in Update.
        if (!LevelManager.instance.cutscene && LevelManager.marathonMode && LevelManager.marathonStagesComplete == 0)
        {
            SetAnimation("Marathon");
            ani.Play("Player_Prepare", 0, 0);

            GameObject p = Resources.Load("Prefabs/Countdown") as GameObject;
            countdown = Instantiate(p, GameObject.Find("Canvas").transform);
            LevelManager.instance.transition.GetComponent<RectTransform>().SetAsLastSibling();

            Invoke("EndCountdown", 3f);
            LevelManager.gamePaused = true;

            if (Application.loadedLevelName == "Stage0")
            {
                GameObject.Find("Generics Ship with Cleeshay").SetActive(false);
            }
        }
        else if (!LevelManager.instance.cutscene)
        {
            // Normal start: a separate spawning effect is created and this object deactivates
            // itself, so neither update loop runs until it is enabled again, when OnEnable
            // reapplies the animation layer.
            GameObject spawning = Resources.Load<GameObject>("Spawning Player");
            Instantiate(spawning, transform.position, transform.rotation);
            LevelManager.gamePaused = true;
            this.gameObject.SetActive(false);

			AudioManager.instance.Play("spawn", 1f, 1f, false, false, false);
        }
    }

    /// <summary>
    /// Clearing countdown lets Update and FixedUpdate run again; setting countdownWatched lets
    /// later countdowns be skipped with a press.
    /// </summary>
    private void EndCountdown()
    {
        countdown = null;
        PlayerManager.countdownWatched = 1;
        LevelManager.gamePaused = false;
    }

	private void RandomSkin() {
        // Picks any index from 0 up to skinsUnlocked.Length - 1 and applies it through SetSkin.
        PlayerManager.skin = Random.Range(0, PlayerManager.skinsUnlocked.Length);
        SetSkin();
	}

    /// <summary>
    /// Replaces the spark, death and coin effects with new instances of the named Resources prefabs
    /// and caches the fired-particle emission modules.
    /// </summary>
    private void LoadParticles()
    {
        if(sparkParticles != null)
        {
            Destroy(sparkParticles);
        }
        GameObject p = Instantiate(Resources.Load("Sparks")) as GameObject;
        sparkParticles = p.GetComponent<ParticleSystem>();

        if (deathParticles != null)
        {
            Destroy(deathParticles);
        }
        deathParticles = Instantiate(Resources.Load("Death")) as GameObject;

        if (coinParticles != null)
        {
            Destroy(coinParticles);
        }
        coinParticles = Instantiate(Resources.Load("Coins Pickup")) as GameObject;

        firedParticlesEmission = firedParticles.emission;
        smokeParticlesEmission = firedParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;


        // Skin 8 keeps fired and smoke emission on at all times; every other skin only shows them
        // while Fired, as toggled in Update.
        if (PlayerManager.skin != 8)
        {
            firedParticlesEmission.enabled=false;
            smokeParticlesEmission.enabled=false;
        }

    }

    void FixedUpdate()
    {
        // Skin previews and plain scene players never move, and nothing moves while the countdown
        // shows.
        if (name == "Player Skin" || name == "Scene Player") { return; }
        if(countdown != null) { return; }

        // The self-animating scene player follows a fixed script: it accelerates while the run
        // clip plays, jumps once past x = 15, falls under gravity, and is destroyed at x = 17.75.
        if (name == "Scene Player Self Animating")
        {
            if (ani.GetCurrentAnimatorStateInfo(0).IsName("Player_Run")) //Everything when running
            {
                // Accelerates at 20 per second up to 6; animation speed is 0.5 + vx / 12, reaching
                // 1.0 at vx = 6.
                if(velocity.x < 6f)
                {
                    velocity = new Vector2(velocity.x + acc * Time.deltaTime, 0);
                }
                transform.position = new Vector2(transform.position.x + velocity.x * Time.deltaTime, transform.position.y + velocity.y * Time.deltaTime);
                ani.speed = 0.5f + velocity.x / 12f;

                if(transform.position.x > 15 && currentState != State.Falling)
                {
                    Debug.Log("Jump");
                    Jump(false, false);
                    // Overrides the jump velocity with a fixed (6, 4.75) launch, half of
                    // jumpHeight upward.
                    velocity = new Vector2(6f, jumpHeight * 0.5f);
                }
            }
            else if (ani.GetNextAnimatorStateInfo(0).IsName("Player_Run")) //Everything when running
            {
                if (velocity.x < 1f)
                {
                    velocity = new Vector2(velocity.x + acc * Time.deltaTime, 0);
                }
                transform.position = new Vector2(transform.position.x + velocity.x * Time.deltaTime, transform.position.y);
                ani.speed = 0.5f;
            }
            else if (currentState == State.Falling) //Everything when falling
            {
                transform.position = new Vector2(transform.position.x + velocity.x * Time.deltaTime, transform.position.y + velocity.y * Time.deltaTime);
                velocity = new Vector2(velocity.x, velocity.y + worldGravity * Time.deltaTime);
                Debug.Log(transform.position.x);

                if (transform.position.x >= 17.75f)
                {
                    Debug.Log("Delete me");
                    for (int i = 0; i < GameObject.Find("Portals Particles").transform.childCount; i++)
                    {
                        GameObject.Find("Portals Particles").transform.GetChild(i).GetComponent<ParticleSystem>().Clear();
                        GameObject.Find("Portals Particles").transform.GetChild(i).GetComponent<ParticleSystem>().Play();
                    }

                    Destroy(this.gameObject);
                }
            }
            return;
        }

        // Step length from fixedTime differences, normally equal to the fixed timestep; the very
        // first call measures from 0.
        deltaTime = Time.fixedTime - lastDeltaTime;
        lastDeltaTime = Time.fixedTime;

        if (LevelManager.gamePaused)
        {
            ani.speed = 0;
            return;
        }
        // Animation slows as speed rises above startingSpeed, though Update overwrites ani.speed
        // with gameSpeed each frame.
        ani.speed = LevelManager.gameSpeed * (startingSpeed / speed);

        //When starting a stage, wait 5 frames before checking bounds incase player has been snapped outside of the bounds.
        frame++;
        if (frame < 5)
            return;

        // After death nothing moves until Respawn; KillPlayer has already cleared the attachments.
        if (LevelManager.instance.playerDead)
        {
            return;
        }

        // Applies the wall snap requested by a body contact, only when moving into the face.
        // Running right into a "Left" side puts the pivot at block x - width (x + 0.05 while
        // sliding) and stops horizontal motion; "Right" sides mirror this.
        if (snapToSidePending) //Snaps to a block
        {
            if (snapToSideBlock.name == "Left")
            {
                if (direction == 1)
                {
                    if (currentState == State.Sliding)
                    {
                        transform.position = new Vector2(snapToSideBlock.transform.position.x - width * -0.5f, transform.position.y);
                    }
                    else
                    {
                        transform.position = new Vector2(snapToSideBlock.transform.position.x - width, transform.position.y);
                    }

                    velocity = new Vector2(0, velocity.y);
                }
            }
            else if (snapToSideBlock.name == "Right")
            {
                if (direction == -1)
                {
                    if (currentState == State.Sliding)
                    {
                        transform.position = new Vector2(snapToSideBlock.transform.position.x + width * -0.5f, transform.position.y);
                    }
                    else
                    {
                        transform.position = new Vector2(snapToSideBlock.transform.position.x + width, transform.position.y);
                    }
                    velocity = new Vector2(0, velocity.y);
                }
            }
            snapToSidePending = false;
            snapToSideBlock = null;
        }
        
        //Player movements
        if(currentState == State.Boosting)
        {
            if(Mathf.Abs(velocity.x) > Mathf.Abs(direction * speed * 3))
            {
                velocity = new Vector2(velocity.x, 0);
            }
            else
            {
                velocity = new Vector2(direction * speed * 3, 0);
            }
            transform.position = new Vector2(transform.position.x + velocity.x * deltaTime * LevelManager.gameSpeed, transform.position.y + velocity.y * deltaTime * LevelManager.gameSpeed);
        }
        else if (Moving()) //When on ground
            Run();
        // On a wall the player slides down at -0.75 * gameSpeed (or -3.75 * gameSpeed after a
        // double tap), pinned to the wall's x plus the mirrored scaleOffset.
        if (currentScale != null) //When on a wall
        {
            velocity = new Vector2(0, scaleSpeedDouble ? scaleSpeed * LevelManager.gameSpeed * 5 : scaleSpeed * LevelManager.gameSpeed);
            transform.position = new Vector3(currentScale.transform.position.x, transform.position.y + velocity.y * deltaTime, 0) + (scaleOffset * direction);
        }
        if (currentZipline != null) //When on a zipline
        {
            MoveOnZipline();
        }
    }

    void Update()
    {
        if(countdown != null)
        {
            // Holding the mouse skips the countdown only if one has been watched before, jumping
            // its animation to 74% and ending it immediately.
            if (Input.GetMouseButton(0))
            {
				Debug.Log("Mouse down: " + PlayerManager.countdownWatched);
                if (PlayerManager.countdownWatched == 1)
                {
					Debug.Log("Countdown watched");
                    countdown.GetComponent<Animator>().Play("Marathon_Countdown", 0, 0.74f);
                    EndCountdown();
                    CancelInvoke("EndCountdown");
                }
            }
            return;
        }

        // While paused the spark systems are paused and input is ignored; they resume on the first
        // unpaused frame.
        if (LevelManager.gamePaused)
        {
            sparkParticles.Pause();
            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().Pause();
            return;
        }
        else
        {
            if (sparkParticles.isPaused)
            {
                sparkParticles.Play();
                sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
        }
        if (name == "Player Skin") { return; }

        // While scaling, a double tap speeds up the wall slide, and the dismount timer runs once
        // the hands have left the wall, adding the last physics step length each frame.
        if (currentState == State.Scaling)
        {
            GetDoubleTap();

            if (successiveTaps == 2)
            {
                scaleSpeedDouble = true;
                successiveTaps = 0;
            }

            if (scaleDismountPending)
            {
                scaleDismount += deltaTime;
                if (scaleDismount > 0.25f)
                {
                    Unscale();
                }
            }
        }

        // A hang tracks the ledge every frame, so moving ledges carry the player. hangLerp shrinks
        // by 13 * dt each frame; at 60 fps that leaves about 78% of the offset after one frame.
        if (currentHang != null)
        {
            velocity = Vector2.zero;
            Vector3 pos = new Vector3(currentHang.transform.position.x + (hangOffset.x * direction), currentHang.transform.position.y + (hangOffset.y));
            transform.position = pos + hangLerp;
            hangLerp = Vector3.Lerp(hangLerp, Vector3.zero, Time.deltaTime * 13);
        }

        // On a pole the player is a child of its rope, and its local position eases 25% per frame
        // toward (-0.05 * direction, -1.4).
        if (currentPole != null)
        {
            transform.localPosition = Vector2.Lerp((Vector2)transform.localPosition, new Vector2(-0.05f * direction, -1.4f), 0.25f);
            currentState = State.Swinging;
        }

        if (currentCannon != null)
        {
            transform.localPosition = Vector2.Lerp((Vector2)transform.localPosition, new Vector2(0.1f * direction, 0.72f), 0.4f);
        }

        // Smoothed x velocity, approaching velocity.x by 10 * dt per frame.
        xVelocityLerp = Mathf.Lerp(xVelocityLerp, velocity.x, Time.deltaTime * 10);

        if (PlayerManager.controlWithSwipes)
        {
            SwipeLogic();
        }
        else
        {
            TapLogic();
        }


        // Arrow keys fire the swipe handlers directly. A buffered swipe is retried in the same
        // frame it was armed and in each later frame while trialFrames > 0, so a failed swipe gets
        // at most 8 attempts.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || (swipeTrialing == "LEFT" && trialFrames > 0))
        {
            LeftSwipe();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow) || (swipeTrialing == "RIGHT" && trialFrames > 0))
        {
            RightSwipe();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || (swipeTrialing == "UP" && trialFrames > 0))
        {
            UpSwipe();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) || (swipeTrialing == "DOWN" && trialFrames > 0))
        {
            DownSwipe();
        }
        if(trialFrames > 0)
        {
            Debug.Log(swipeTrialing + ": " + trialFrames);
        }
        if (trialFrames > 0)
        {
            trialFrames--;
        }

        // Sliding, skidding and wall scaling each place the sparks and set emission scaled by
        // gameSpeed; other code sets emission back to 0 on landing, falling, unscaling, ending a
        // slide or dying.
        if (currentState == State.Sliding)
        {
            sparkParticles.transform.position = transform.position + new Vector3(-0.75f * direction, -0.4f);

            sparkParticles.emissionRate = 20 * LevelManager.gameSpeed;
            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 20 * LevelManager.gameSpeed;
        }

        if (currentState == State.Running && ani.GetBool("Skid"))
        {
            sparkParticles.transform.position = transform.position + new Vector3(-0.75f * direction, -0.4f);

            sparkParticles.emissionRate = 20 * LevelManager.gameSpeed;
            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 20 * LevelManager.gameSpeed;
        }

        if (currentState == State.Scaling)
        {
            sparkParticles.transform.position = hands.transform.position + new Vector3(-direction * 0.1f, -0.1f);
            sparkParticles.emissionRate = 5 * LevelManager.gameSpeed;
            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 20 * LevelManager.gameSpeed;
        }


        if (currentState == State.Fired)
        {
            firedParticlesEmission.enabled = true;
            smokeParticlesEmission.enabled = true;
        }
        else
        {
            if (PlayerManager.skin != 8)
            {
                firedParticlesEmission.enabled = false; 
                smokeParticlesEmission.enabled = false;
            }

        }

        if (ani != null)
        {
            // Overrides the speed ratio FixedUpdate set, tying animation to game speed alone.
            ani.speed = LevelManager.gameSpeed;
        }
        justSkipped = false;
    }

    /// <summary>
    /// Counts releases that come within 0.75 s of their press. The timer keeps running between
    /// taps, so a press held or a gap longer than 0.75 s resets the count. Example: press, release
    /// after 0.1 s (1), wait 0.3 s, press, release after 0.1 s (2).
    /// </summary>
    private void GetDoubleTap()
    {
        if (Input.GetMouseButtonDown(0))
        {
            tapDownTime = 0f; // Start the timer for the current mouse button down.
        }

        // Adjust the timer while the button is still held down.
        if (Input.GetMouseButton(0))
        {
            tapDownTime += Time.deltaTime;

            if (tapDownTime > 0.75f)
            {
                successiveTaps = 0;
            }
            return;
        }
            // Mouse button released
        else if (Input.GetMouseButtonUp(0)
                  && tapDownTime <= .75f)
        {
            successiveTaps++;
            tapDownTime = 0f;
        }

        tapDownTime += Time.deltaTime;

        if (tapDownTime > 0.75f)
        {
            successiveTaps = 0;
        }
    }

    /// <summary>
    /// Compares the tap's world position with the player's. When running, a tap more than 0.25
    /// above jumps and more than 0.25 below slides; while sliding only upward taps act; in the air,
    /// downward taps kick.
    /// </summary>
    private void TapLogic()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (justSkipped)
            {
                return;
            }
            Vector3 screenPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 pos = new Vector2(screenPoint.x - transform.position.x, screenPoint.y - transform.position.y);

            if (currentState == State.Running)
            {
                if (Mathf.Abs(pos.y) > 0.25f)
                {
                    if (pos.y < 0f)
                    {
                        DownSwipe();
                    }
                    else if (pos.y > 0f)
                    {
                        UpSwipe();
                    }
                }
            }
            else if (currentState == State.Sliding)
            {
                if (Mathf.Abs(pos.y) > 0.25f)
                {
                    if (pos.y > 0f)
                    {
                        UpSwipe();
                    }
                }
            }
            else if (currentState == State.Falling || currentState == State.Fired)
            {
                if (Mathf.Abs(pos.y) > 0.25f)
                {
                    // On a zipline (state Falling) only an upward tap acts; every other tap is
                    // ignored.
                    if (currentZipline != null)
                    {
                        if (pos.y > 0f)
                        {
                            UpSwipe();
                        }
                        return;
                    }

                    if (pos.y < 0f)
                    {
                        DownSwipe();
                    }
                }
            }
            else if (currentState == State.Swinging)
            {
                UpSwipe();
            }
            else if (currentState == State.Scaling || currentState == State.Hanging)
            {
                // On a wall or ledge a steep diagonal tap is tested first: (0.8, 3) passes because
                // 0.8 * 3 = 2.4 < 3, so it jumps up rather than being read as sideways.
                if (Mathf.Abs(pos.x) > 0.75f && Mathf.Abs(pos.y) > 0.75f && Mathf.Abs(pos.x) * 3 < Mathf.Abs(pos.y))
                {
                    UpSwipe();
                    return;
                }

                // A tap more than 0.75 away behind the player wall-jumps away; a tap on the wall
                // side jumps upward instead.
                if (direction == 1)
                {

                    if (Mathf.Abs(pos.x) > 0.75f)
                    {
                        if (pos.x < 0f)
                        {
                            LeftSwipe();
                            return;
                        }
                        else if (pos.x > 0f)
                        {
                            UpSwipe();
                            return;
                        }
                    }
                }
                else if (direction == -1)
                {
                    if (Mathf.Abs(pos.x) > 0.75f)
                    {
                        if (pos.x > 0f)
                        {
                            RightSwipe();
                            return;
                        }
                        else if (pos.x < 0f)
                        {
                            UpSwipe();
                            return;
                        }
                    }
                }
                if (Mathf.Abs(pos.y) > 0.25f)
                {
                    if (pos.y > 0f)
                    {
                        UpSwipe();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the per-frame swipe flags from SwipeTracker. Free movement gives up and down priority
    /// and reads sideways swipes only in the air, which start a boost from Fired.
    /// </summary>
    private void SwipeLogic()
    {
        if (Moving())
        {
            if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP])
            {
                UpSwipe();
            }
            else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.DOWN])
            {
                DownSwipe();
            }
            else if (currentState == State.Falling || currentState == State.Fired)
            {
                if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT])
                {
                    LeftSwipe();
                }
                else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT])
                {
                    RightSwipe();
                }
            }
        }
        else
        {
            // While on a pole, zipline or cannon any swipe direction counts as a jump.
            if (currentPole != null || currentZipline != null || currentCannon != null)
            {
                if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.DOWN])
                {
                    UpSwipe();
                    return;
                }
            }
            else if (currentScale != null)
            {
                if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.DOWN])
                {
                    DownSwipe();
                    return;
                }
            }

            // On a wall or ledge, a swipe away from the wall wall-jumps, and a swipe up or toward
            // the wall jumps upward.
            if (direction == 1)
            {
                if (currentState == State.Hanging)
                {
                    if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT])
                    {
                        LeftSwipe();
                    }
                    else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT])
                    {
                        UpSwipe();
                    }
                }
                else
                {

                    if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT])
                    {
                        LeftSwipe();
                    }
                    else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT])
                    {
                        UpSwipe();
                    }
                }
            }
            else if (direction == -1)
            {
                if (currentState == State.Hanging)
                {
                    if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT])
                    {
                        RightSwipe();
                    }
                    else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP])
                    {
                        UpSwipe();
                    }
                }
                else
                {

                    if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.RIGHT])
                    {
                        RightSwipe();
                    }
                    else if (SwipeTracker.swipes[(int)SwipeTracker.SWIPES.LEFT] || SwipeTracker.swipes[(int)SwipeTracker.SWIPES.UP])
                    {
                        UpSwipe();
                    }
                }
            }
        }
    }

    /// <summary>
    /// One free-movement physics step: speed control, gravity (five times stronger while Kicking,
    /// -135 per second), position update, the fall-death timer, the delayed switch to Falling, and
    /// rotating back upright.
    /// </summary>
    private void Run()
    {
        MaintainSpeed();

        if (currentState == State.Kicking)
        {
            if (velocity.y > maxFallSpeed)
            {
                velocity = new Vector2(velocity.x, velocity.y + worldGravity * 5 * deltaTime * LevelManager.gameSpeed);
            }
        }
        else if (velocity.y > maxFallSpeed)
        {
            velocity = new Vector2(velocity.x, velocity.y + worldGravity * deltaTime * LevelManager.gameSpeed);
        }

        transform.position = new Vector2(transform.position.x + velocity.x * deltaTime * LevelManager.gameSpeed, transform.position.y + velocity.y * deltaTime * LevelManager.gameSpeed);
        landedLastFrame++;

        // Only time spent at the fall-speed cap counts; landing resets the timer, and 1 s at the
        // cap kills the player.
        if (velocity.y <= maxFallSpeed)
        {
            fallingFor += deltaTime;
            if (fallingFor >= fallTime)
            {
                KillPlayer(false, true);
            }
        }

        if (fallingPending)
        {
            pendingTime += deltaTime;
            if (pendingTime > 0.1f)
            {
                // The pending fall only turns a Running or Sliding player into Falling; other
                // states stay as they are.
                if (currentState == State.Running || currentState == State.Sliding)
                {
                    SetAnimation("Falling");
                    ani.Play("Player_Fall");
                    currentState = State.Falling;
                    landedLastFrame = 0;

                    sparkParticles.emissionRate = 0;
                    sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;
                }
            }
        }

        //Rotates back upright
        if (transform.eulerAngles.z != 0)
        {
            // Turns 600 degrees per second back toward zero and snaps to zero once the angle
            // wraps. For example, z = 350 plus 12 reads as 2, which is less than 350, so z is
            // reset; facing left mirrors this.
            float startAngle = transform.eulerAngles.z;
            if (direction == 1)
            {
                transform.Rotate(new Vector3(0, 0, 600 * deltaTime));
                if (transform.eulerAngles.z < startAngle)
                {
                    transform.eulerAngles = Vector3.zero;
                }
            }
            else
            {
                transform.Rotate(new Vector3(0, 0, -600 * deltaTime));
                if (transform.eulerAngles.z > startAngle)
                {
                    transform.eulerAngles = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Accelerates velocity.x toward targetSpeed in the facing direction and clamps it there.
    /// Example: facing right, vx 6.9, dt 0.02 gives 6.9 + 0.4 = 7.3, clamped to 7.
    /// </summary>
    private void MaintainSpeed()
    {
        // Locked, kicking and fired motion keep whatever x velocity they have.
        if (lockedXVelocity || currentState == State.Kicking || currentState == State.Fired)
        {
            return;
        }

        float targetSpeed = speed;
        if (currentZipline != null)
        {
            // Riding with the zipline's direction allows 1.25 * speed (8.75); riding against it
            // multiplies speed itself by 0.95 every step.
            if (currentZipline.GetComponent<Zipline>().direction == direction)
            {
                targetSpeed = speed * 1.25f;
            }
            else
            {
                targetSpeed = speed *= 0.95f;
                // From 7, speed falls below 0.5 after 52 steps; the player then turns around and
                // speed is restored to startingSpeed.
                if (targetSpeed <= 0.5f)
                {
                    SetDirection(direction * -1);
                    speed = targetSpeed = startingSpeed;
                }
            }
        }

        if (direction < 0 && velocity.x > -targetSpeed)
        {
            velocity = new Vector2(velocity.x - acc * deltaTime, velocity.y);
        }
        else if (direction > 0 && velocity.x < targetSpeed)
        {
            velocity = new Vector2(velocity.x + acc * deltaTime, velocity.y);
        }

        if (direction < 0 && velocity.x < -targetSpeed)
        {
            velocity = new Vector2(-targetSpeed, velocity.y);
        }
        else if (direction > 0 && velocity.x > targetSpeed)
        {
            velocity = new Vector2(targetSpeed, velocity.y);
        }
    }

    /// <summary>
    /// Moves along the line horizontally, then snaps y to 0.5 below the line height at the new x
    /// unless the zipline reports it is finished.
    /// </summary>
    private void MoveOnZipline()
    {
        MaintainSpeed();
        // Resetting the landing counter lets Jump fire although the state is Falling.
        landedLastFrame = 0;

        transform.position = new Vector2(transform.position.x + velocity.x * deltaTime, transform.position.y + velocity.y * deltaTime);
        velocity = new Vector2(velocity.x, 0);

        if (currentZipline.GetComponent<Zipline>().ZiplineDone(transform.position.x))
        {
            EndZipline();
            return;
        }

        float lineY = currentZipline.GetComponent<Zipline>().GetPositionY(transform.position.x) - 0.5f;
        transform.position = new Vector2(transform.position.x, lineY);
    }

    private void EndZipline()
    {
        SetAnimation("Falling");
        currentState = State.Falling;
        currentZipline.GetComponent<Zipline>().EndZipline();
        currentZipline = null;
    }

    /// <summary>
    /// True only while no hang, wall, zipline, pole or cannon is attached.
    /// </summary>
    public bool Moving()
    {
        if (currentHang == null) //You aren't hanging
        {
            if (currentScale == null) //You aren't scaling
            {
                if (currentZipline == null) //You aren't ziplining
                {
                    if (currentPole == null) //You aren't on a pole
                    {
                        if (currentCannon == null) //You aren't being fired by a cannon
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Jumps when grounded or attached, within 2 steps of the last landing or zipline step, or when
    /// forced. The jump then releases any wall, pole, cannon or zipline and returns true; otherwise
    /// nothing changes and it returns false.
    /// </summary>
    private bool Jump(bool forced = false, bool weak = false)
    {
        if ((currentState != State.Falling && currentState != State.Kicking && currentState != State.Fired) || landedLastFrame < 2 || forced)
        {
            if (weak)
            {
                velocity = new Vector2(velocity.x, jumpHeight * 0.75f);
            }
            else
            {
                velocity = new Vector2(velocity.x, jumpHeight);
            }

            SetAnimation("Falling");
            if (currentState == State.Hanging)
            {
                ani.Play("Player_Fall", 0, 0f);
            }
            currentState = State.Falling;

            // Leaving a wall records it and its near edge x (min x when facing right, max x when
            // facing left), so Scale will not regrab the same wall.
            if (currentScale != null)
            {
                lastScale = currentScale;

                if (direction == 1)
                {
                    lastScaleX = lastScale.GetComponent<BoxCollider2D>().bounds.min.x;
                }
                else
                {
                    lastScaleX = lastScale.GetComponent<BoxCollider2D>().bounds.max.x;
                }

                //Sets first scale to identify shifting scale
                firstScale++;
                if (firstScale == 2 && velocity.x != 0)
                {
                    firstScale = 3;
                }
                scaleSpeed = -0.75f;
            }

            // A pole release counts as good when the swing angle is 35 to 120 degrees facing right
            // or 240 to 325 facing left; any other angle locks x velocity.
            if (currentPole != null)
            {
                bool fromShake = false;
                if (direction == 1)
                {
                    if (transform.eulerAngles.z > 35 && transform.eulerAngles.z < 120)
                    {
                        fromShake = true;
                    }
                    else
                    {
                        lockedXVelocity = true;
                    }
                }
                else
                {
                    if (transform.eulerAngles.z > 240 && transform.eulerAngles.z < 325)
                    {
                        fromShake = true;
                    }
                    else
                    {
                        lockedXVelocity = true;
                    }
                }

                // A bad release shows the fail marker and detaches at once; a good one shows the
                // success marker and only flags the pole as disembarking, leaving currentPole set.
                if (!fromShake)
                {
                    //Strong Pop
                    currentPole.GetComponent<Pole>().fail.SetActive(true);
                    currentPole.GetComponent<Pole>().fail.transform.localPosition = new Vector2(direction * 0.72f, 1.12f);
                    currentPole.GetComponent<Pole>().fail.GetComponent<Animator>().Play("Checkpoint_Get", 0, 0f);

                    DisembarkPole();

                    AudioManager.instance.Play("losetempo", 0.25f, 0.5f);
                    AudioManager.instance.Play("pole", 0.6f, Random.Range(1.25f, 1.5f));
                }
                else
                {
                    //Weak Pop
                    currentPole.GetComponent<Pole>().success.SetActive(true);
                    currentPole.GetComponent<Pole>().success.transform.localPosition = new Vector2(direction * 0.72f, 1.12f);
                    currentPole.GetComponent<Pole>().success.GetComponent<Animator>().Play("Checkpoint_Get", 0, 0f);
                    currentPole.GetComponent<Pole>().disembarking = true;

                    AudioManager.instance.Play("win", 0.25f, 1f);
                }
            }
            // Leaving a cannon fires it, and FireCannon replaces the jump velocity with the launch
            // velocity.
            if (currentCannon != null)
            {
                FireCannon();
            }
            // Jumping off a zipline moves one step with the new velocity, restores normal speed
            // and releases the line.
            if (currentZipline != null)
            {
                transform.position = new Vector2(transform.position.x + velocity.x * deltaTime * LevelManager.gameSpeed, transform.position.y + velocity.y * deltaTime * LevelManager.gameSpeed);
                speed = startingSpeed;

                currentZipline.GetComponent<Zipline>().EndZipline();
            }

            // Pole and cannon references are left alone here; DisembarkPole and FireCannon clear
            // them.
            currentHang = currentScale = currentZipline = null;
            fallingPending = false;


                sparkParticles.emissionRate = 0;
                sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;

            AudioManager.instance.Play("swoosh", 0.15f, Random.Range(0.75f, 1.25f));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops the pole's swing, remembers it so GrabPole will not reattach at once, moves the player
    /// back under "Stage" and points the camera at the player again.
    /// </summary>
    public void DisembarkPole()
    {
        currentPole.GetComponent<Animator>().SetBool("swinging", false);
        currentPole.GetComponent<Animator>().SetBool("swinging_back", false);
        lastPole = currentPole;
        currentPole = null;
        transform.parent = GameObject.Find("Stage").transform;

        TrackingCamera.instance.target = transform;
        AudioManager.instance.Play("pole", 1f, Random.Range(1.1f, 1.2f));
    }

    /// <summary>
    /// Launches forward at full speed with 0.9 * jumpHeight upward and switches to Falling.
    /// </summary>
    public void JumpFromPole()
    {
        velocity = new Vector2(speed * direction, jumpHeight * 0.9f);

        AudioManager.instance.Play("pole", 0.8f, Random.Range(1.25f, 1.5f));
        currentState = State.Falling;
    }

    /// <summary>
    /// Fires the cannon and launches the player at 18 units per second along its barrel: the angle
    /// is z + 90 degrees, so z = 0 fires straight up and z = 45 gives (-12.7, 12.7).
    /// </summary>
    private void FireCannon()
    {
        currentCannon.GetComponent<Cannon>().Fire();

        if (currentCannon.GetComponent<Cannon>().lockX)
        {
            lockedXVelocity = true;
        }

        currentCannon = null;
        transform.parent = GameObject.Find("Stage").transform;
        TrackingCamera.instance.target = transform;

        Vector3 vectorToTarget = new Vector3(0, 0, transform.eulerAngles.z + 90);
        float angle = vectorToTarget.magnitude * Mathf.Deg2Rad;

        Vector2 targetPos = transform.position;
        targetPos.x += Mathf.Cos(angle);
        targetPos.y += Mathf.Sin(angle);

        Vector2 heading = targetPos - new Vector2(transform.position.x, transform.position.y);
        // The local direction hides the field, so the SetDirection calls below still work on the
        // field.
        Vector2 direction = heading / heading.magnitude;

        velocity = direction * 18;
        currentState = State.Fired;
        SetAnimation("Falling");

        // Below 180 degrees the barrel points left, so the player faces left; otherwise it faces
        // right.
        if (transform.eulerAngles.z < 180)
        {
            SetDirection(-1);
        }
        else
        {
            SetDirection(1);
        }
    }

    /// <summary>
    /// Feet leaving a floor start the pending fall, hands leaving a wall side start the dismount
    /// timer, and the body leaving a Gun deactivates it.
    /// </summary>
    public void CollisionExit(BoxCollider2D child, GameObject collider)
    {
        if (child == feet && collider.name == "Top")
        {
            fallingPending = true;
            pendingTime = 0;
            if (currentFloorBlocks.Contains(collider))
            {
                currentFloorBlocks.Remove(collider);
            }
        }

        if (child == hands)
        {
            if (collider.name == "Left" || collider.name == "Right")
            {
                scaleDismountPending = true;
                scaleDismount = 0f;
            }
        }

        if(child == body)
        {
            if(collider.name == "Gun")
            {
                collider.GetComponent<Gun>().active = false;
            }
        }
    }

    /// <summary>
    /// Dispatches a new contact by which child collider reported it and the other object's name. A
    /// valid floor landing returns early, so that call handles nothing else.
    /// </summary>
    public void CollisionEnter(BoxCollider2D child, GameObject collider)
    {
        if (child == feet)
        {
            if (collider.name == "Top")
            {
                // A landing counts only when not rising faster than 0.5 and the feet are above the
                // Top collider's position.
                if (velocity.y < 0.5f)
                {
                    if (child.transform.position.y > collider.transform.position.y) //Ensure Feet are above the top of the floor for grounding
                    {
                        // Landing from a kick turns into a slide at full speed with a quieter
                        // landing sound; any other landing outside a slide or cannon becomes
                        // Running and unlocks x velocity.
                        if (currentState == State.Kicking)
                        {
                            if (velocity.y < 1f)
                            {
                                SoundFX_Land(2);
                            }

                            SetAnimation("Sliding");
                            currentState = State.Sliding;
                            currentScale = lastScale = null;
                            lastScaleX = 0;

                            fallingFor = 0;
                            landedLastFrame = 0;

                            velocity = new Vector2(speed * direction, velocity.y);
                        }
                        else if (currentState != State.Sliding && currentCannon == null)
                        {
                            if (velocity.y < 1f)
                            {
                                SoundFX_Land();
                            }

                            if(countdown == null) { SetAnimation("Running"); }
                            currentState = State.Running;
                            currentScale = lastScale = null;
                            lastScaleX = 0;

                            fallingFor = 0;
                            landedLastFrame = 0;
                            lockedXVelocity = false;

                            sparkParticles.emissionRate = 0;
                            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;
                        }

                        fallingPending = false;
                        pendingTime = 0;
                        lastPole = null;

                        if (!currentFloorBlocks.Contains(collider))
                        {
                            currentFloorBlocks.Add(collider);
                        }

                        // Standing on a floor under the same parent as the pending snap block
                        // cancels the snap.
                        if (snapToSideBlock != null)
                        {
                            for (int i = 0; i < currentFloorBlocks.Count; i++)
                            {
                                if (currentFloorBlocks[i].transform.parent == snapToSideBlock.transform.parent)
                                {
                                    snapToSidePending = false;
                                    snapToSideBlock = null;
                                }
                            }
                        }

                        // Stops vertical motion and puts the pivot exactly height above the Top,
                        // then lets the floor's grandparent react, as a falling block does.
                        velocity = new Vector2(velocity.x, 0);
                        transform.position = new Vector2(transform.position.x, collider.transform.position.y + height);
                        CollideWithObject(collider.transform.parent.parent.gameObject);
                        return;
                    }
                }
            }
        }
        // Touching a block side with the body requests a snap for the next physics step.
        if (child == body)
        {
            if (collider.name == "Left")
            {
                snapToSidePending = true;
                snapToSideBlock = collider;

                lockedXVelocity = false;
            }
            if (collider.name == "Right")
            {
                snapToSidePending = true;
                snapToSideBlock = collider;

                lockedXVelocity = false;
            }
        }

        if (child == head)
        {
            if (collider.name == "Base")
            {
                //Tapped the bottom of the bar
                lockedXVelocity = false;
                Debug.Log("Base hit: " + velocity.y);
                // Only a head rising faster than 1 is pushed below the Base with vertical speed
                // zeroed; slower contacts pass through.
                if (velocity.y > 1f)
                {
                    transform.position = new Vector2(transform.position.x, collider.transform.position.y - height);
                    velocity = new Vector2(velocity.x, 0);
                }
            }
        }
        if (child == hands)
        {
            if (collider.name == "Left Hang" || collider.name == "Right Hang")
            {
                lockedXVelocity = false;
                HangTo(collider);
            }
        }

        if (child == hands)
        {
            if (collider.name == "Left" || collider.name == "Right")
            {
                lockedXVelocity = false;
                // Running into a wall side does not grab it; only airborne contacts reach Scale,
                // which adds its own conditions.
                if (currentState != State.Running)
                {
                    Scale(collider);
                }
            }
        }
        
        if (child == hands && collider.name == "Line")
        {
            lockedXVelocity = false;
            GrabZipline(collider);
        }

        if (child == hands && collider.name == "Pole")
        {
            GrabPole(collider);
            // Re-touching the pole just left keeps any x lock; a new pole clears it.
            if (collider.gameObject != lastPole)
            {
                lockedXVelocity = false;
            }
        }


        if (child == body)
        {
            if (collider.name == "Cannon" || collider.name == "Vertical Cannon")
            {
                EnterCannon(collider);
                lockedXVelocity = false;
            }
        }
    
    





        if (child == body)
        {
            // Any named obstacle kills the player, and a laser is also told it hit.
            if (isObstacle(collider.name))
            {
                KillPlayer(false);

                if (collider.name == "Laser")
                {
                    collider.GetComponent<Projectile>().Hit();

                    AudioManager.instance.Play("laser_hit", 0.75f, Random.Range(0.95f, 1.05f));
                }
            }
        }

        if (child == body)
        {
            if (collider.name == "Coin")
            {
                CollectCoin(collider);
            }
        }

        if (child == body)
        {
            if (collider.name == "Portal")
            {
                EndGame(collider);
            }
        }

        if (child == body)
        {
            // The bonus portal pauses play, hides the player's children, plays the level-end UI
            // and shows the gift window 0.75 s later through CallGift.
            if (collider.name == "Bonus Portal")
            {
                collider.GetComponent<Portal>().Collide();
                LevelManager.gamePaused = true;

                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }

                GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End");

                if (LevelManager.instance.marathonBar != null)
                {
                    LevelManager.instance.marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
                }
                AudioManager.instance.Play("gift");
                Invoke("CallGift", 0.75f);
            }
        }

        if (child == body)
        {
            if (collider.name == "Switch Around")
            {
                // A turnaround acts only during free movement: it reverses facing and x velocity
                // and hides the pickup in unbankedItems so a death restores it.
                if (Moving())
                {
                    lockedXVelocity = false;
                    SetDirection(direction * -1);
                    if (currentState == State.Sliding)
                    {
                        velocity = new Vector2(-velocity.x, velocity.y);
                    }
                    else
                    {
                        velocity = new Vector2(-velocity.x, velocity.y);
                    }
                    lastScale = null;
                    lastScaleX = 0;
                    coinParticles.SetActive(true);
                    coinParticles.transform.position = transform.position;
                    coinParticles.GetComponent<ParticleSystem>().Clear();
                    coinParticles.GetComponent<ParticleSystem>().Play();

                    collider.SetActive(false);
                    unbankedItems.Add(collider);
                    AudioManager.instance.Play("reverse");
                    lastPole = null;
                }
            }
        }

        if (child == body)
        {
            if (collider.name == "Low Gravity")
            {
                // Low gravity lasts until the next checkpoint or respawn, which restore -27.
                worldGravity = -10;
                gravParticles.emissionRate = 10;
                collider.SetActive(false);
                unbankedItems.Add(collider);

                AudioManager.instance.Play("gravity_down", 1f, 0.5f);
            }
        }

        if (child == body)
        {
            if (collider.name == "Light")
            {
                if (Camera.main.GetComponent<Animator>() != null)
                {
                    Camera.main.GetComponent<Animator>().Play("Camera_Light_On");
                }
                collider.SetActive(false);
                unbankedItems.Add(collider);

                AudioManager.instance.Play("night vision", 0.75f, 1f);
            }
        }

        if (child == body)
        {
            if (collider.name == "Speed Up")
            {
                // Speed Up works only during free movement and lasts until Respawn restores
                // startingSpeed.
                if (Moving())
                {
                    speed = 10;
                    ani.speed = 1.4f;
                    speedParticles.emissionRate = 10;
                    collider.SetActive(false);
                    unbankedItems.Add(collider);
                    AudioManager.instance.Play("rev", 0.5f, 1.5f);
                }
            }
        }

        if (child == body)
        {
            if (collider.name == "Checkpoint")
            {
                Checkpoint(collider);
            }
        }

        if (child == body)
        {
            if (collider.name == "Start Checkpoint")
            {
                Checkpoint(collider);
            }
        }

        if (child == body)
        {
            if (collider.name == "Call Respawn")
            {
                collider.GetComponent<Respawner>().Collided();
            }
        }

        if (child == body)
        {
            if (collider.name == "Zoomer")
            {
                collider.GetComponent<CameraZoom>().Collided();
            }
        }

        if (child == body)
        {
            if (collider.name == "Slow Mo")
            {
                // Slow motion is skipped in marathon mode, for an "up" trigger while airborne, for
                // a "down" trigger while sliding or kicking, and for a "Key" trigger once its key
                // object is inactive.
                if (!LevelManager.marathonMode)
                {
                    if (collider.GetComponent<SlowMo>().direction == "up")
                    {
                        if (currentState == State.Falling || currentState == State.Fired)
                            return;
                    }
                    else if (collider.GetComponent<SlowMo>().direction == "down")
                    {
                        if (currentState == State.Sliding || currentState == State.Kicking)
                            return;
                    }

                    if (collider.GetComponent<SlowMo>().direction == "Key" && !collider.GetComponent<SlowMo>().keyObject.activeInHierarchy)
                    {
                        return;
                    }

                    if (collider.GetComponent<SlowMo>().newTarget != null)
                    {
                        Camera.main.GetComponent<TrackingCamera>().target = collider.GetComponent<SlowMo>().newTarget;
                    }
                    // Sets the target speed to 0.1; the swipe handler matching the trigger's
                    // direction restores 1.
                    LevelManager.targetGameSpeed = 0.1f;
                    currentSlowMo = collider.GetComponent<SlowMo>();
                }
            }
        }

        if (child == body)
        {
            if (collider.name == "Tutorial Display")
            {
                if (!LevelManager.marathonMode)
                {
                    // Up and down tutorial displays show the prompt and arm currentSlowMo without
                    // slowing the game.
                    if (collider.GetComponent<SlowMo>().direction == "up")
                    {
                        tutorial.GetComponent<Animator>().Play("Tutorial_Up");
                        currentSlowMo = collider.GetComponent<SlowMo>();
                    }
                    if (collider.GetComponent<SlowMo>().direction == "down")
                    {
                        tutorial.GetComponent<Animator>().Play("Tutorial_Down");
                        currentSlowMo = collider.GetComponent<SlowMo>();
                    }
                }
            }
        }

        if (child == body)
        {
            if (collider.name == "Gun")
            {
                collider.GetComponent<Gun>().active = true;
            }
        }
    }

    /// <summary>
    /// Repeats grounding on every step of contact so the player stays pinned to the floor, and
    /// keeps ledge, wall and checkpoint logic active while touching them.
    /// </summary>
    public void CollisionStay(BoxCollider2D child, GameObject collider)
    {
        if (child == feet)
        {
            if (collider.name == "Top")
            {
                if (velocity.y < 0.5f)
                {
                    if (child.transform.position.y > collider.transform.position.y)
                    {
                        if (currentState != State.Sliding && currentCannon == null)
                        {
                            // Standing against a wall block shows the still pose instead of
                            // running.
                            if (snapToSideBlock != null)
                            {
                                SetAnimation("Still");
                            }
                            else
                            {
                                if(countdown == null) { SetAnimation("Running"); }
                            }
                            currentState = State.Running;
                            currentScale = lastScale = null;
                            lastScaleX = 0;
                            fallingFor = 0;
                            landedLastFrame = 0;
                        }
                        fallingPending = false;
                        pendingTime = 0;

                        if (!currentFloorBlocks.Contains(collider))
                        {
                            currentFloorBlocks.Add(collider);
                        }

                        if (snapToSideBlock != null)
                        {
                            for (int i = 0; i < currentFloorBlocks.Count; i++)
                            {
                                // Floor entries whose object or parent is gone are skipped.
                                if (currentFloorBlocks[i] == null) { continue; }
                                if (currentFloorBlocks[i].transform.parent == null) { continue; }
                                if (currentFloorBlocks[i].transform.parent == snapToSideBlock.transform.parent)
                                {
                                    snapToSidePending = false;
                                    snapToSideBlock = null;
                                }
                            }
                        }

                        velocity = new Vector2(velocity.x, 0);
                        transform.position = new Vector2(transform.position.x, collider.transform.position.y + height);
                        return;
                    }
                }
            }
        }
        if (child == body)
        {
            if (collider.name == "Left")
            {
                snapToSidePending = true;
                snapToSideBlock = collider;

                if (currentState == State.Running)
                {
                    SetAnimation("Still");
                }
            }
            if (collider.name == "Right")
            {
                snapToSidePending = true;
                snapToSideBlock = collider;

                if (currentState == State.Running)
                {
                    SetAnimation("Still");
                }
            }
        }
        // Left and right tutorial displays only act while scaling and slow the game to 0.1 until
        // the matching sideways swipe.
        if (currentState == State.Scaling)
        {
            if (child == body)
            {
                if (collider.name == "Tutorial Display")
                {
                    if (!LevelManager.marathonMode)
                    {
                        if (collider.GetComponent<SlowMo>().direction == "left")
                        {
                            
                            tutorial.GetComponent<Animator>().Play("Tutorial_Left");
                            currentSlowMo = collider.GetComponent<SlowMo>();
                            
                        }
                        if (collider.GetComponent<SlowMo>().direction == "right")
                        {
                            
                            tutorial.GetComponent<Animator>().Play("Tutorial_Right");
                            currentSlowMo = collider.GetComponent<SlowMo>();
                            
                        }

                        LevelManager.targetGameSpeed = 0.1f;
                        currentSlowMo = collider.GetComponent<SlowMo>();
                    }
                }
            }
        }
        if (child == head)
        {
            if (collider.name == "Base")
            {
                if (velocity.y > 1)
                {
                    transform.position = new Vector2(transform.position.x, collider.transform.position.y - (height * 1.5f)); //Tapped the bottom of the bar
                    velocity = new Vector2(velocity.x, 0);
                }
            }
        }
        if (child == hands)
        {
            if(collider.name == "Left Hang" || collider.name == "Right Hang")
            {
                HangTo(collider);
            }
        }

        if (child == hands)
        {
            if (collider.name == "Left" || collider.name == "Right")
            {
                // Calling Scale every step keeps scaleDismountPending cleared, so the dismount
                // timer only starts after contact is lost.
                Scale(collider);
            }
        }

        if (child == body)
        {
            if (collider.name == "Start Checkpoint")
            {
                Checkpoint(collider);
            }
        }


    }

    /// <summary>
    /// Grabs a line only when not rising at 1 or more and not already past its far end. Example:
    /// endPoint.x -4 with parent x 10 gives endPos 6, and a player at x 5 is refused; endPoint.x 0
    /// skips the check.
    /// </summary>
    private void GrabZipline(GameObject line)
    {
        if (velocity.y < 1)
        {
            float endPos = line.GetComponent<Zipline>().endPoint.x + line.transform.parent.localPosition.x;
            if (line.GetComponent<Zipline>().endPoint.x < 0)
            {
                if (transform.position.x < endPos)
                {
                    return;
                }
            }
            else if (line.GetComponent<Zipline>().endPoint.x > 0)
            {
                if (transform.position.x > endPos)
                {
                    return;
                }
            }

            currentZipline = line;
            currentState = State.Falling;
            line.GetComponent<Zipline>().StartZipline();
            SetAnimation("Ziplining");
            velocity = new Vector2(velocity.x, 0);

            AudioManager.instance.Play("pole", 1f, Random.Range(1.1f, 1.2f));
        }
    }

    /// <summary>
    /// Attaches to a pole only when free and not the pole just left: the player becomes a child of
    /// its Rope with the rope's rotation, the pole swings according to facing, and the camera
    /// follows the pole.
    /// </summary>
    private void GrabPole(GameObject pole)
    {
        if (currentPole == null && lastPole != pole)
        {
            currentPole = pole;
            lastPole = null;
            transform.eulerAngles = pole.transform.FindChild("Rope").transform.eulerAngles;
            transform.parent = pole.transform.FindChild("Rope").transform;
            SetAnimation("Swinging");

            if (direction == 1)
            {
                pole.GetComponent<Animator>().SetBool("swinging", true);
            }
            else
            {
                pole.GetComponent<Animator>().SetBool("swinging_back", true);
            }

            pole.transform.FindChild("Aid").localScale = new Vector2(direction, 0);
            velocity = new Vector2(0, 0);
            TrackingCamera.instance.target = pole.transform;
            fallingFor = 0;
        }
    }

    /// <summary>
    /// Creates the gift window once (an existing "Gift Found" object blocks it) and shows the bonus
    /// portal's reward.
    /// </summary>
    private void CallGift()
    {
        if (GameObject.Find("Gift Found") != null) { return; }
        GameObject g = Resources.Load("Prefabs/Gift Found") as GameObject;
        GameObject go = Instantiate(g);
        go.name = "Gift Found";
        go.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);
        go.GetComponent<GiftFoundWindow>().DisplayReward(GameObject.Find("Bonus Portal").GetComponent<Portal>().reward, false);
    }

    /// <summary>
    /// Enters a cannon unless already in one. The player leaves any wall, faces the sign of the
    /// cannon's cameraOffset.x (0 counts as right), becomes a child of the cannon and stops moving.
    /// </summary>
    private void EnterCannon(GameObject cannon)
    {
        if (currentCannon != null) { return; }
        currentCannon = cannon;
        currentState = State.Cannon;
        if (currentScale != null)
        {
            Unscale();
        }
        SetDirection(Mathf.RoundToInt(Mathf.Sign(cannon.GetComponent<Cannon>().cameraOffset.x)));

        transform.eulerAngles = cannon.transform.eulerAngles;
        transform.parent = cannon.transform;
        cannon.GetComponent<Cannon>().EnterCannon();
        velocity = new Vector2(0, 0);
        TrackingCamera.instance.target = cannon.transform;
        SetAnimation("Falling");
        SetAnimation("Cannon");
        fallingFor = 0;
    }

    /// <summary>
    /// Grabs a ledge only from its facing side ("Left Hang" needs facing right, "Right Hang" facing
    /// left), only while airborne, and only when not rising at 1 or more.
    /// </summary>
    private void HangTo(GameObject col)
    {
        //Check player direction and hang ledge direction
        if (col.name == "Left Hang" && direction == -1) { return; }
        else if (col.name == "Right Hang" && direction == 1) { return; }

        if (currentState == State.Falling || currentState == State.Fired)
        {
            if (velocity.y < 1)
            {
                velocity = new Vector2(0, 0);
                transform.eulerAngles = Vector3.zero;

                SetAnimation("Hanging");

                Debug.Log("Hang velocity: " + Mathf.Abs(velocity.x));

                // A smoothed speed above 1 uses the sideways hang clip and halves hangLerp so the
                // ease-in is shorter.
                if (Mathf.Abs(xVelocityLerp) > 1f)
                {
                    ani.Play("Player_Hang_Horizontal", 0, 0f);
                }
                else
                {
                    ani.Play("Player_Hang", 0, 0f);
                }


                AudioManager.instance.Play("hang", 2.5f);
                currentState = State.Hanging;
                currentHang = col;
                Vector3 pos = new Vector3(currentHang.transform.position.x + (hangOffset.x * direction), currentHang.transform.position.y + (hangOffset.y));
                hangLerp = transform.position - pos;
                if (Mathf.Abs(xVelocityLerp) > 1f)
                {
                    hangLerp *= 0.5f;
                }
                CollideWithObject(col.transform.parent.parent.gameObject);
                lastScale = null;
                lastScaleX = 0;
            }
        }
    }

    /// <summary>
    /// Only a grandparent named "Falling Block" reacts to being stood on or hung from.
    /// </summary>
    private void CollideWithObject(GameObject obj)
    {
        switch (obj.gameObject.name)
        {
            case "Falling Block":
                {
                    obj.GetComponent<FallingBlock>().Collided();
                }
                break;
        }
    }

    /// <summary>
    /// Names of objects that kill on body contact.
    /// </summary>
    private bool isObstacle(string name)
    {
        switch (name)
        {
            case "Spike":
                {
                    return true;
                }
            case "Spike x4":
                {
                    return true;
                }
            case "Spike x6":
                {
                    return true;
                }
            case "Spike x8":
                {
                    return true;
                }
            case "Saw":
                {
                    return true;
                }
            case "Laser":
                {
                    return true;
                }
            case "Horizontal Saw":
                {
                    return true;
                }
            case "Vertical Saw":
                {
                    return true;
                }
            case "Quadrant":
                {
                    return true;
                }
            case "Reaper":
                {
                    return true;
                }
            case "Locked Block":
                {
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// Grabs a wall when airborne, falling faster than 0.5 (or under low gravity), and clear of the
    /// last wall. Example: after leaving a wall whose min x is 10, lastScaleX is 10, so that same
    /// edge is refused while a wall at 12 is accepted.
    /// </summary>
    private void Scale(GameObject col)
    {
        float capped;
        if (direction == 1)
        {
            capped = col.GetComponent<BoxCollider2D>().bounds.min.x;
        }
        else
        {
            capped = col.GetComponent<BoxCollider2D>().bounds.max.x;
        }

        if (currentState == State.Falling || currentState == State.Fired)
        {
            if (Mathf.Abs(capped - lastScaleX) > 0.25f)
            {
                if (col != lastScale)
                {
                    if (velocity.y < -0.5f || worldGravity > -27)
                    {
                        if (currentState != State.Scaling)
                        {
                            velocity = Vector2.zero;
                            transform.eulerAngles = Vector3.zero;
                        }

                        SetAnimation("Scaling");
                        ani.Play("Player_Scale", 0, 0f);

                        AudioManager.instance.Play("wallgrab", 1.5f);
                        currentState = State.Scaling;
                        currentScale = col;
                        lastPole = null;

                        scaleSpeedDouble = false;
                    }
                }
            }
        }

        scaleDismountPending = false;
    }

    /// <summary>
    /// Drops from the wall into Falling, records it as lastScale with its near edge, and resets the
    /// wall-slide speed; it does nothing unless Scaling.
    /// </summary>
    private void Unscale()
    {
        Debug.Log("Unscale");
        if (currentState == State.Scaling)
        {
            currentState = State.Falling;
            SetAnimation("Falling");
            lastScale = currentScale;

            if (lastScale != null)
            {
                if (direction == 1)
                {
                    lastScaleX = lastScale.GetComponent<BoxCollider2D>().bounds.min.x;
                }
                else
                {
                    lastScaleX = lastScale.GetComponent<BoxCollider2D>().bounds.max.x;
                }
            }

            currentScale = null;
            sparkParticles.emissionRate = 0;
            sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;

            //Sets first scale to identify shifting scale
            firstScale++;
            scaleSpeed = -0.75f;
            scaleSpeedDouble = false;
        }
    }

    /// <summary>
    /// A pending slow-mo blocks this swipe unless its direction is "up". A jump that fails arms the
    /// input buffer for 8 frames, keeping the remaining count if already armed.
    /// </summary>
    private void UpSwipe()
    {

        if (currentSlowMo != null)
        {
            if (currentSlowMo.direction == "up")
            {
                if (currentSlowMo.newTarget != null)
                {
                    TrackingCamera.instance.target = transform;
                }

                currentSlowMo = null;
                tutorial.GetComponent<Animator>().Play("Tutorial");
                LevelManager.targetGameSpeed = 1;
            }
            else
            {
                return;
            }
        }
        else if (tutorial != null)
        {
            tutorial.GetComponent<Animator>().Play("Tutorial");
        }
        bool success = false;

        if (Jump())
        {
            success = true;
        }

        if (success)
        {
            trialFrames = 0;
        }
        else
        {
            if (trialFrames == 0)
            {
                trialFrames = trialLength;
            }
            swipeTrialing = "UP";
        }
    }

    /// <summary>
    /// Facing right on a wall or ledge, this jumps off, moves 0.5 left, turns left and moves at
    /// half speed (3.5). From Fired it starts a boost to the left instead.
    /// </summary>
    private void LeftSwipe()
    {

        if (currentSlowMo != null)
        {
            if (currentSlowMo.direction == "left")
            {
                if (currentSlowMo.newTarget != null)
                {
                    TrackingCamera.instance.target = transform;
                }

                currentSlowMo = null;
                tutorial.GetComponent<Animator>().Play("Tutorial");
                LevelManager.targetGameSpeed = 1;
            }
            else
            {
                return;
            }
        }
        else if (tutorial != null)
        {
            tutorial.GetComponent<Animator>().Play("Tutorial");
        }

        bool success = false;
        if (currentPole != null || currentZipline != null || currentCannon != null)
        {
            if (Jump())
            {
                success = true;
            }
        }
        if (currentState == State.Fired)
        {
            StartBoost();
            SetDirection(-1);
            success = true;
        }


        else if (direction == 1)
        {

            if (currentState == State.Scaling || currentState == State.Hanging)
            {
                if (Jump())
                {
                    transform.localPosition = new Vector2(transform.localPosition.x - 0.5f * direction, transform.localPosition.y);
                    SetDirection(-1);
                    SetSpeed(0.5f);
                    success = true;
                    ani.Play("Player_JumpOffWall");
                }
            }
            else if (currentState == State.Falling && snapToSideBlock != null && lastScale != null)
            {
                if (direction == 1)
                {

                    if (lastScaleX == lastScale.GetComponent<BoxCollider2D>().bounds.min.x)
                    {
                        if (Jump(true, true))
                        {
                            transform.localPosition = new Vector2(transform.localPosition.x -0.5f * direction, transform.localPosition.y);
                            SetDirection(-1);
                            SetSpeed(0.5f);
                            success = true;
                            ani.Play("Player_JumpOffWall");
                        }
                    }
                }
            }
        }

        if (success)
        {
            trialFrames = 0;
        }
        else
        {
            if (trialFrames == 0)
            {
                trialFrames = trialLength;
            }
            swipeTrialing = "LEFT";
        }
    }

    /// <summary>
    /// Sets Boosting, emits a burst of 15 fired particles and ends the boost 0.1 s later through
    /// EndBoost.
    /// </summary>
    private void StartBoost()
    {
        currentState = State.Boosting;
        ParticleSystem.Burst[] g = { new ParticleSystem.Burst(0f, 15) };
        firedParticlesEmission.SetBursts(g);

        Invoke("EndBoost", 0.1f);
        SetAnimation("Boosting");
        ani.Play("Player_CannonBoost", 0, 0f);

        AudioManager.instance.Play("swoosh", 1f, 1.2f);
    }
    /// <summary>
    /// Runs only if nothing changed the state during the boost, then falls at half speed (3.5) with
    /// -0.5 vertical and x velocity locked.
    /// </summary>
    private void EndBoost()
    {
        if (currentState == State.Boosting)
        {
            currentState = State.Falling;
            SetAnimation("Falling");
            velocity = new Vector2(speed * 0.5f * direction, -0.5f);

            lockedXVelocity = true;
        }
    }

    /// <summary>
    /// Mirror of LeftSwipe for facing left. SetDirection(1) runs before the nudge, so +0.5 *
    /// direction moves 0.5 to the right.
    /// </summary>
    private void RightSwipe()
    {
        if (currentSlowMo != null)
        {
            if (currentSlowMo.direction == "right")
            {
                if (currentSlowMo.newTarget != null)
                {
                    TrackingCamera.instance.target = transform;
                }
                currentSlowMo = null;
                tutorial.GetComponent<Animator>().Play("Tutorial");
                LevelManager.targetGameSpeed = 1;
            }
            else
            {
                return;
            }
        }
        else if (tutorial != null)
        {
            tutorial.GetComponent<Animator>().Play("Tutorial");
        }

        bool success = false;
        if (currentPole != null || currentZipline != null || currentCannon != null)
        {
            if (Jump())
            {
                success = true;
            }
        }
        if (currentState == State.Fired)
        {
            StartBoost();
            SetDirection(1);
            success = true;
        }

        else if (direction == -1)
        {

            if (currentState == State.Scaling || currentState == State.Hanging)
            {
                if (Jump())
                {
                    SetDirection(1);
                    transform.localPosition = new Vector2(transform.localPosition.x + 0.5f * direction, transform.localPosition.y);
                    SetSpeed(0.5f);
                    success = true;
                    ani.Play("Player_JumpOffWall");
                }
            }
            else if (currentState == State.Falling && snapToSideBlock != null && lastScale != null)
            {
                if (direction == -1)
                {

                    if (lastScaleX == lastScale.GetComponent<BoxCollider2D>().bounds.max.x)
                    {
                        if (Jump(true, true))
                        {
                            SetDirection(1);
                            
                            transform.localPosition = new Vector2(transform.localPosition.x + 0.5f * direction, transform.localPosition.y);
                            SetSpeed(0.5f);
                            success = true;
                            ani.Play("Player_JumpOffWall");
                        }
                    }
                }
            }
        }

        if (success)
        {
            trialFrames = 0;
        }
        else
        {
            if (trialFrames == 0)
            {
                trialFrames = trialLength;
            }
            swipeTrialing = "RIGHT";
        }
    }

    /// <summary>
    /// Down drops off a wall, slides when grounded or within 2 steps of landing, jumps when on a
    /// pole, zipline or cannon, and kicks when airborne and moving sideways.
    /// </summary>
    private void DownSwipe()
    {

        if (currentSlowMo != null)
        {
            if (currentSlowMo.direction == "down")
            {
                if (currentSlowMo.newTarget != null)
                {
                    TrackingCamera.instance.target = transform;
                }
                currentSlowMo = null;
                if (tutorial != null)
                {
                    tutorial.GetComponent<Animator>().Play("Tutorial");
                }
                LevelManager.targetGameSpeed = 1;
            }
            else
            {
                return;
            }
        }
        else if (tutorial != null)
        {
            tutorial.GetComponent<Animator>().Play("Tutorial");
        }
        bool success = false;

        if (currentState == State.Scaling)
        {
            Unscale();
            success = true;
        }

        if (currentState == State.Running || landedLastFrame < 2)
        {
            if (currentZipline == null) //Won't slide if we have just zipline jumped
            {
                Slide();
                success = true;
            }
        }
        if (currentPole != null || currentZipline != null || currentCannon != null)
        {
            if (Jump())
            {
                trialFrames = 0;
                success = true;
            }
            else
            {
                if (trialFrames == 0)
                {
                    trialFrames = trialLength;
                }
                swipeTrialing = "UP";
            }
        }
        else
        {
            if (currentState == State.Falling)
            {
                // A kick needs to be falling or rising at no more than 4 (any speed under low
                // gravity) and moving sideways faster than 1; from Fired it always kicks.
                if (velocity.y <= 4 || worldGravity > -27)
                {
                    if (Mathf.Abs(velocity.x) > 1f)
                    {
                        if (Mathf.Abs(velocity.x) > 0.5f)
                        {
                            Kick();
                            success = true;
                        }
                    }
                }
            }
            if (currentState == State.Fired)
            {
                Kick();
                success = true;
            }
        }

        if (success)
        {
            trialFrames = 0;
        }
        else
        {
            if (trialFrames == 0)
            {
                trialFrames = trialLength;
            }
            swipeTrialing = "DOWN";
        }
    }

    private void Slide()
    {
        currentState = State.Sliding;
        SetAnimation("Sliding");

    }

    /// <summary>
    /// Returns a slide to running and stops the sparks.
    /// </summary>
    public void EndSlide()
    {
        currentState = State.Running;
        sparkParticles.emissionRate = 0;
        sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;

    }

    private void Kick()
    {
        currentState = State.Kicking;
        SetAnimation("Kicking");

        AudioManager.instance.Play("swoosh", 1f, 1f);
    }

    /// <summary>
    /// Sets x velocity to a fraction of speed in the facing direction: 0.5 at speed 7 gives 3.5.
    /// </summary>
    private void SetSpeed(float amount = 1)
    {
        velocity = new Vector2(speed * direction * amount, velocity.y);
    }

    /// <summary>
    /// Values other than +1 and -1 are ignored; the x scale sign mirrors the sprite and the z scale
    /// is set to 0.
    /// </summary>
    public void SetDirection(int dir)
    {
        if (dir != -1 && dir != 1)
        {
            return;
        }
        direction = dir;
        transform.localScale = new Vector3(direction * size, 1 * size, 0);
    }

    /// <summary>
    /// Counts the coin, plays the pickup effect and adds it to unbankedCoins so a death before the
    /// next checkpoint restores it.
    /// </summary>
    private void CollectCoin(GameObject coin)
    {
        LevelManager.instance.CollectCoin();
        coin.GetComponent<Coin>().Collect();

        coinParticles.SetActive(true);
        coinParticles.transform.position = transform.position;
        coinParticles.GetComponent<ParticleSystem>().Clear();
        coinParticles.GetComponent<ParticleSystem>().Play();

        AudioManager.instance.Play("coincollect", 1f, 1.5f);

        coin.GetComponent<Animator>().Play("Coin_Collect", 0, 0f);
        unbankedCoins.Add(coin);
    }

    /// <summary>
    /// Records a checkpoint. A "Portal" target just sets the respawn point there and resets
    /// pickups, gravity and slow motion.
    /// </summary>
    private void Checkpoint(GameObject checkpoint)
    {
        if (checkpoint.name == "Portal")
        {
            checkPoint = checkpoint.transform.position;
            LevelManager.instance.PlayerCheckpoint(checkPoint);

            unbankedCoins = new List<GameObject>();
            unbankedItems = new List<GameObject>();
            LevelManager.targetGameSpeed = 1;
            currentSlowMo = null;

            worldGravity = -27;
            gravParticles.emissionRate = 0;
            return;
        }
        else if(checkpoint.name == "Start Checkpoint")
        {
            Debug.Log("Direction: " + direction + "\tCheckpoint: " + checkpoint.GetComponent<Checkpoint>().direction);
            // Passing a start checkpoint while facing against it turns the player around and
            // restores unbanked pickups and items. Example: checkpoint direction 1 at x 5 and a
            // left-moving player at x 4 is turned back to the right.
            if (direction != checkpoint.GetComponent<Checkpoint>().direction)//If selected checkpoint is opposite to travel direction
            {
                bool success = false;
                if (direction == 1)
                {
                    if (transform.position.x > checkpoint.transform.position.x) //And the checkpoint is behind the player
                    {
                        success = true;
                        Debug.Log("Switch around");
                    }
                }
                if (direction == -1)
                {
                    if (transform.position.x < checkpoint.transform.position.x) //And the checkpoint is behind the player
                    {
                        success = true;
                        Debug.Log("Switch around");
                    }
                }
                if (success && Moving())
                {
                    lockedXVelocity = false;
                    SetDirection(direction * -1);
                    velocity = new Vector2(-velocity.x, velocity.y);
                    lastScale = null;
                    lastScaleX = 0f;
                    AudioManager.instance.Play("reverse");
                    lastPole = null;
                    ani.SetBool("Skid", false);

                    if (currentState == State.Running)
                    {
                        sparkParticles.emissionRate = 0;
                        sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;
                    }

                    for (int i = 0; i < unbankedItems.Count; i++)
                    {
                        unbankedItems[i].SetActive(true);
                        if (unbankedItems[i].name == "Key")
                        {
                            unbankedItems[i].GetComponent<Key>().Respawn();
                        }
                        if (unbankedItems[i].name == "Locked Block")
                        {
                            unbankedItems[i].GetComponent<Animator>().Play("Locked Block_Idle", 0, 0f);
                        }
                    }
                    unbankedItems.Clear();

                    RespawnAllItems();
                    return;
                }
                // Facing against a start checkpoint without turning around sets the skid pose.
                ani.SetBool("Skid", true);
            }
        }

        // On first contact the respawn point is grounded by a 3 unit ray, direction and the next
        // checkpoint number are stored, pickups become permanent, gravity and speed reset, and
        // hazards snapshot their state.
        if (!checkpoint.GetComponent<Checkpoint>().collected)
        {
            //If it hasn't been ran over...
            checkpoint.GetComponent<Checkpoint>().Collide();

            //Changes the player's spawnpoint to the checkpoint.
            checkPoint = checkpoint.transform.position;
            RaycastHit2D hit = Physics2D.Raycast(checkPoint, Vector2.down, 3, raycastLayer);
            if (hit.collider != null)
            {
                checkPoint = new Vector2(hit.point.x, hit.point.y + (height * 0.9f));
            }
            checkPointDirection = checkpoint.GetComponent<Checkpoint>().direction;
            SetDirection(checkpoint.GetComponent<Checkpoint>().direction);
            currentCheckPoint = checkpoint.GetComponent<Checkpoint>().checkpoint + 1;
            LevelManager.instance.PlayerCheckpoint(checkPoint);

            unbankedCoins = new List<GameObject>();
            unbankedItems = new List<GameObject>();
            LevelManager.targetGameSpeed = 1;
            currentSlowMo = null;

            worldGravity = -27;
            gravParticles.emissionRate = 0;

            StoreAllItems();
            
			if(checkpoint.GetComponent<SpriteRenderer>() != null) { GameObject.Find("Gradient").GetComponent<SpriteRenderer> ().color = new Color(0.5f, 1f, 0.7f); }
        }

        if (Camera.main.GetComponent<Animator>() != null)
        {
            Camera.main.GetComponent<Animator>().Play("Camera_Light_Off");
        }
    }

    /// <summary>
    /// Costs 3 badges: the player jumps to the checkpoint numbered currentCheckPoint, or to the
    /// portal when none matches, and collects it. Without enough badges it opens the purchase flow
    /// instead.
    /// </summary>
    public void GotoNextCheckpoint()
    {
        if (PlayerManager.badges >= 3)
        {
            PlayerManager.badges -= 3;

            GameObject target = null;
            GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
            for (int i = 0; i < checkpoints.Length; i++)
            {
                // If several checkpoints share the number, the last one found wins.
                if (checkpoints[i].GetComponent<Checkpoint>().checkpoint == currentCheckPoint)
                {
                    target = checkpoints[i];
                }
            }

            if (target != null)
            {
                this.transform.position = target.transform.position;
                rb.position = target.transform.position;
                this.SetDirection(target.GetComponent<Checkpoint>().direction);
                velocity = Vector2.zero;
                justSkipped = true;
                Checkpoint(target);
            }
            else
            {
                GameObject endTarget = GameObject.Find("Portal");
                if (endTarget != null)
                {
                    this.transform.position = endTarget.transform.position;
                    rb.position = endTarget.transform.position;
                    velocity = Vector2.zero;
                    justSkipped = true;
                    Checkpoint(endTarget);
                }
            }
            LevelManager.instance.ClosePopUp();
            LevelManager.gamePaused = false;
        }
        else
        {
            LevelManager.instance.CallIAP();
        }
    }

    /// <summary>
    /// Reports the death to LevelManager and clears every attachment. With wasDeath false the
    /// playerDead guard and all death effects are skipped.
    /// </summary>
    public void KillPlayer(bool Height = false, bool wasDeath = true)
    {
        if (wasDeath && LevelManager.instance.playerDead)
        {
            return;
        }
        LevelManager.instance.PlayerDeath(wasDeath);

        if (wasDeath)
        {
            AudioManager.instance.StopAll();
            AudioManager.instance.Play("death" + Random.Range(0, 3));

            // The first death since the checkpoint plays a different sound from later ones.
            if (LevelManager.instance.deathsThisCheckpoint == 1)
            {
				AudioManager.instance.Play("shutdown");
            }
            else
            {
				AudioManager.instance.Play("losetempo", 0.25f, 0.5f);
            }

            deathParticles.transform.position = transform.position;
            deathParticles.SetActive(true);

            Transform t = deathParticles.transform.FindChild("Text");

            if (LevelManager.instance.skipPopUp != null)
            {


                if (!LevelManager.instance.skipPopUp.activeInHierarchy)
                {
                    if (LevelManager.instance.livesRemaining > 0)
                    {

                        if (!LevelManager.instance.ProgressMet())
                        {
                            t.GetComponent<Animator>().Play("Checkpoint_Fail", 0, 0f);
                            // Every tenth death (9, 19, 29 …) picks from the first seven death
                            // lines, so deathLines needs at least seven sprites.
                            if (LevelManager.instance.deathsThisCheckpoint % 10 == 9)
                            {
                                t.GetComponent<SpriteRenderer>().sprite = deathLines[Random.Range(0, 7)];
                            }
                            else
                                t.GetComponent<SpriteRenderer>().sprite = deathLines[Random.Range(0, deathLines.Length)];
                        }
                    }
                }
            }

            // The death text goes to the camera when the body is 2.8 or more away from it; at
            // speeds above 12.5 it shifts by 0.2 * vy, 4 units below the camera at vy = -20.
            if (Vector2.Distance(transform.position, Camera.main.transform.position) >= 2.8f)
            {
                t.transform.position = Camera.main.transform.position;
            }
            else
            {
                t.transform.localPosition = new Vector3(0, 0, 1);
            }

            if (velocity.magnitude > 12.5f)
            {
                t.transform.position = Camera.main.transform.position + new Vector3(0, velocity.y * 0.2f, 0);
            }

            CreateBodyParts();

            GameObject.Find("Gradient").GetComponent<SpriteRenderer>().color = new Color(1f, 0.3f, 0.3f);
        }

        sparkParticles.emissionRate = 0;
        sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;

        if(currentPole != null)
        {
            DisembarkPole();
        }
        else if (currentCannon != null)
        {
            currentCannon.GetComponent<Cannon>().Inactive();
            currentCannon = null;

            transform.parent = GameObject.Find("Stage").transform;
        }

        currentHang = currentScale = currentPole = currentZipline = null;

        lastScaleX = 0;

        for (int i = 0; i < deathParticles.transform.childCount; i++)
        {
            if (deathParticles.transform.GetChild(i).GetComponent<ParticleSystem>() != null)
            {
                deathParticles.transform.GetChild(i).GetComponent<ParticleSystem>().Clear();
                deathParticles.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
            }
        }
    }

    /// <summary>
    /// Spawns six body-part copies using skinSprites 0, 1, 3, 5, 7 and 9, which depend on the order
    /// of playerSpriteRenderers. Each is pushed outward from the player by 1000 * its offset * 0.75
    /// to 1.25 and spun at up to 360 degrees per second.
    /// </summary>
    private void CreateBodyParts()
    {
        GameObject g = Resources.Load("Body Part") as GameObject;
        List<Rigidbody2D> rs = new List<Rigidbody2D>();

        GameObject go = Instantiate(g, head.gameObject.transform.position, head.gameObject.transform.rotation);
        go.GetComponent<SpriteRenderer>().sprite = skinSprites[0];
        rs.Add(go.GetComponent<Rigidbody2D>());

        GameObject body = transform.Find("Upper Body").Find("Body").gameObject;
        GameObject goB = Instantiate(g, body.transform.position, body.transform.rotation);
        goB.GetComponent<SpriteRenderer>().sprite = skinSprites[1];
        rs.Add(goB.GetComponent<Rigidbody2D>());

        // The camera follows the torso piece.
        TrackingCamera.instance.target = goB.transform;

        GameObject fArm = transform.Find("Upper Body").Find("Front Arm").Find("Front Forearm").gameObject;
        GameObject goFA = Instantiate(g, fArm.gameObject.transform.position, fArm.gameObject.transform.rotation);
        goFA.GetComponent<SpriteRenderer>().sprite = skinSprites[3];
        rs.Add(goFA.GetComponent<Rigidbody2D>());

        GameObject bArm = transform.Find("Upper Body").Find("Back Arm").Find("Back Forearm").gameObject;
        GameObject goBA = Instantiate(g, bArm.gameObject.transform.position, bArm.gameObject.transform.rotation);
        goBA.GetComponent<SpriteRenderer>().sprite = skinSprites[5];
        rs.Add(goBA.GetComponent<Rigidbody2D>());

        GameObject fLeg = transform.Find("Front Leg").Find("Front Leg Bottom").gameObject;
        GameObject goFL = Instantiate(g, fLeg.gameObject.transform.position, fLeg.gameObject.transform.rotation);
        goFL.GetComponent<SpriteRenderer>().sprite = skinSprites[7];
        rs.Add(goFL.GetComponent<Rigidbody2D>());

        GameObject bLeg = transform.Find("Back Leg").Find("Back Leg Bottom").gameObject;
        GameObject goBL = Instantiate(g, bLeg.gameObject.transform.position, bLeg.gameObject.transform.rotation);
        goBL.GetComponent<SpriteRenderer>().sprite = skinSprites[9];
        rs.Add(goBL.GetComponent<Rigidbody2D>());

        float force = 1000;
        for (int i = 0; i < rs.Count; i++)
        {
            Vector2 dir = rs[i].transform.position - transform.position;
            rs[i].AddForceAtPosition(dir * force * Random.Range(0.75f, 1.25f), transform.position);
            rs[i].angularVelocity = Random.Range(-360, 360);
        }
    }

    /// <summary>
    /// Returns to the checkpoint and resets speed, gravity, facing, attachments, slow motion,
    /// camera, music pitch and hazards, and reactivates pickups taken since the checkpoint.
    /// </summary>
    public void Respawn()
    {
        // Reparenting to "Stage" first makes the localPosition below Stage-relative.
        transform.parent = GameObject.Find("Stage").transform;
        transform.localPosition = checkPoint;
        transform.rotation = new Quaternion(0, 0, 0, 0);
        velocity = Vector2.zero;
        speed = startingSpeed;
        worldGravity = -27;
        speedParticles.emissionRate = gravParticles.emissionRate = 0;
        direction = checkPointDirection;
        SetDirection(direction);

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }

        SetAnimation("Running");
        ani.SetBool("Skid", false);
        ani.Play("Player_Run", 0, 0f);
        SetPositionToGround();
        fallingFor = 0;

        lockedXVelocity = false;
        LevelManager.targetGameSpeed = LevelManager.gameSpeed = 1;
        if (currentPole != null)
        {
            DisembarkPole();
        }

        if (currentCannon != null)
        {
            currentCannon.GetComponent<Cannon>().Inactive();
            currentCannon = null;
        }

        TrackingCamera.instance.target = transform;

        currentHang = currentScale = currentPole = currentCannon = currentZipline = null;
        lastScaleX = 0;

        currentSlowMo = null;
        if (tutorial != null)
        {
            tutorial.GetComponent<Animator>().Play("Tutorial");
        }
        // SetPositionToGround may have set Running, but the state is forced to Falling; the next
        // feet contact with a Top grounds it again.
        currentState = State.Falling;
        currentFloorBlocks = new List<GameObject>();
        snapToSideBlock = null;
        fallingPending = snapToSidePending = scaleDismountPending = false;

        Camera.main.GetComponent<TrackingCamera>().SnapToTarget();
        if (Camera.main.GetComponent<Animator>() != null)
        {
            Camera.main.GetComponent<Animator>().Play("Camera_Light_Off");
        }

        trialFrames = 0;

        firstScale = firstScaleSaved;

        if (AudioManager.instance.backgroundTrack != null)
        {
            AudioManager.instance.backgroundTrackTargetPitch = AudioManager.instance.backgroundTrackStartPitch;
            if (!AudioManager.instance.backgroundTrack.isPlaying)
            {
                LevelManager.instance.PlayBackgroundTrack();
            }
        }

        for (int i = 0; i < unbankedCoins.Count; i++)
        {
            unbankedCoins[i].SetActive(true);
            unbankedCoins[i].GetComponent<Animator>().Play("Coin_Idle", 0, 0f);
        }
        for (int i = 0; i < unbankedItems.Count; i++)
        {
            unbankedItems[i].SetActive(true);
            if (unbankedItems[i].name == "Key")
            {
                unbankedItems[i].GetComponent<Key>().Respawn();
            }
            if (unbankedItems[i].name == "Locked Block")
            {
                unbankedItems[i].GetComponent<Animator>().Play("Locked Block_Idle", 0, 0f);
            }
        }

        // With unlimited lives the coins returned to the level are taken back from the total.
        if (LevelManager.instance.unlimitedLives)
        {
            LevelManager.instance.DeductCoins(unbankedCoins.Count);
        }
        unbankedCoins.Clear();
        unbankedItems.Clear();

        RespawnAllItems();
    }


    /// <summary>
    /// Resets each cached hazard or item by its name; names not listed are left untouched.
    /// </summary>
    private void RespawnAllItems()
    {
        for (int i = 0; i < allRespawningItems.Length; i++)
        {
            switch (allRespawningItems[i].name)
            {
                case "Falling Block":
                    {
                        allRespawningItems[i].GetComponent<FallingBlock>().Respawn();
                    }
                    break;
                case "Vertical Block Blue":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().Respawn();
                    }
                    break;
                case "Vertical Block Red":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().Respawn();
                    }
                    break;
                case "Horizontal Saw":
                    {
                        allRespawningItems[i].GetComponent<HorizontalAlternator>().Respawn();
                    }
                    break;
                case "Vertical Saw":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().Respawn();
                    }
                    break;
                case "Vertical Cannon":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().Respawn();
                    }
                    break;
                case "Quadrant":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().Respawn();
                    }
                    break;
                case "Reaper":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().Respawn();
                    }
                    break;
                case "Pole Quadrant":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().Respawn();
                    }
                    break;
                case "Gun":
                    {
                        allRespawningItems[i].GetComponent<Gun>().Respawn();
                    }
                    break;
                case "Key":
                    {
                        allRespawningItems[i].GetComponent<Key>().Respawn();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Snapshots the moving hazards when a checkpoint is collected, so RespawnAllItems can restore
    /// them; falling blocks, guns and keys have no snapshot here.
    /// </summary>
    private void StoreAllItems()
    {
        for (int i = 0; i < allRespawningItems.Length; i++)
        {
            switch (allRespawningItems[i].name)
            {
                case "Horizontal Saw":
                    {
                        allRespawningItems[i].GetComponent<HorizontalAlternator>().StoreVariables();
                    }
                    break;
                case "Vertical Saw":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().StoreVariables();
                    }
                    break;
                case "Vertical Cannon":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().StoreVariables();
                    }
                    break;
                case "Vertical Block Blue":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().StoreVariables();
                    }
                    break;
                case "Vertical Block Red":
                    {
                        allRespawningItems[i].GetComponent<VerticalAlternator>().StoreVariables();
                    }
                    break;
                case "Quadrant":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().StoreVariables();
                    }
                    break;
                case "Reaper":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().StoreVariables();
                    }
                    break;
                case "Pole Quadrant":
                    {
                        allRespawningItems[i].GetComponent<Quadrant>().StoreVariables();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Hides the player, triggers the portal and level-end UI, and hands the end sequence to
    /// LevelManager after a 1.25 s delay.
    /// </summary>
    private void EndGame(GameObject portal)
    {
        portal.GetComponent<Portal>().Collide();
        this.gameObject.SetActive(false);

        if (!LevelManager.marathonMode)
        {
            GameObject.Find("Canvas").GetComponent<Animator>().Play("Canvas_Level End", 0, 0f);

        }

        if (!LevelManager.instance.unlimitedLives && !LevelManager.marathonMode)
        {
            LevelManager.instance.marathonBar.GetComponent<Animator>().Play("Marathon_Bar_Exit");
        }
        else if (LevelManager.instance.timedGame && !LevelManager.marathonMode && GameObject.Find("Time") != null)
        {
            GameObject.Find("Time").GetComponent<Animator>().Play("Time_Exit", 0, 0f);
        }

        LevelManager.instance.windowCallDelay = 1.25f;
        LevelManager.instance.PrepareEndGame();
        sparkParticles.emissionRate = 0;
        sparkParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate = 0;
        if (Camera.main.GetComponent<Animator>() != null)
        {
            Camera.main.GetComponent<Animator>().Play("Camera_Light_Off");
        }
    }


    /// <summary>
    /// Clears all twelve animator pose bools, sets the named one and plays the matching Bounds clip
    /// at its final frame; "Cannon" and "Marathon" leave the Bounds clip unchanged.
    /// </summary>
    private void SetAnimation(string ClipName)
    {
        ani.SetBool("Falling", false);
        ani.SetBool("Running", false);
        ani.SetBool("Scaling", false);
        ani.SetBool("Hanging", false);
        ani.SetBool("Sliding", false);
        ani.SetBool("Kicking", false);
        ani.SetBool("Ziplining", false);
        ani.SetBool("Swinging", false);
        ani.SetBool("Cannon", false);
        ani.SetBool("Still", false);
        ani.SetBool("Marathon", false);
        ani.SetBool("Boosting", false);

        ani.SetBool(ClipName, true);

        if (ClipName == "Running" || ClipName == "Still")
        {
            aniB.Play("Bounds_Run", 0, 1f);
        }
        else if (ClipName == "Falling" || ClipName == "Hanging" || ClipName == "Scaling" || ClipName == "Kicking" || ClipName == "Swinging" || ClipName == "Boosting")
        {
            aniB.Play("Bounds_Fall", 0, 1f);
        }
        else if (ClipName == "Ziplining")
        {
            aniB.Play("Bounds_Zipline", 0, 1f);
        }
        else if (ClipName == "Sliding")
        {
            aniB.Play("Bounds_Slide", 0, 1f);
        }
    }

    /// <summary>
    /// Adds an item so a death before the next checkpoint reactivates it.
    /// </summary>
    public void BankItem(GameObject item)
    {
        unbankedItems.Add(item);
    }

    /// <summary>
    /// Loads the sheet "Player Skins/PlayerSkin_&lt;skin&gt;" and assigns sprite j to renderer j,
    /// so the sheet needs at least as many sprites as renderers; an empty result destroys the
    /// player.
    /// </summary>
    private void SetSkin()
    {
        int i = PlayerManager.skin;

        Sprite[] allSprites = Resources.LoadAll<Sprite>("Player Skins/PlayerSkin_" + i);

        if (allSprites.Length == 0)
        {
            Destroy(this.gameObject);
            return;
        }
        for (int j = 0; j < playerSpriteRenderers.Length; j++)
        {
            playerSpriteRenderers[j].sprite = allSprites[j];
            skinSprites.Add(allSprites[j]);
        }

        PrepareSkinSpecials();
    }

    /// <summary>
    /// Skin 5 adds a follower that tracks this player, and skin 16 turns on two children of the
    /// second renderer.
    /// </summary>
    private void PrepareSkinSpecials()
    {
        switch (PlayerManager.skin)
        {
            case 5:
                {
                    GameObject go = Resources.Load("Prefabs/UFO") as GameObject;
                    GameObject p = Instantiate(go, transform.parent);
                    p.transform.position = transform.position;
                    p.GetComponent<PlayerFollower>().target = this;
                }
                break;
            case 16:
                {
                    playerSpriteRenderers[1].transform.GetChild(0).gameObject.SetActive(true);
                    playerSpriteRenderers[1].transform.GetChild(1).gameObject.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// OnEnable runs before Start on the first enable, when ani is still null, so Spawn calls
    /// SetAnimationLayer again after setup.
    /// </summary>
    private void OnEnable()
    {
        SetAnimationLayer();
    }

    /// <summary>
    /// Skins 18 and 69 give animator layer 1 full weight; other skins leave the weights unchanged.
    /// </summary>
    private void SetAnimationLayer()
    {
        if(ani == null) { return; }
        if (PlayerManager.skin == 18 || PlayerManager.skin == 69)
        {
            ani.SetLayerWeight(1, 1f);
        }
    }

    /// <summary>
    /// Alternates footstep pitch between 0.8 and 1 on successive calls.
    /// </summary>
    public void SoundFX_Footstep()
    {
        if (footstepOne)
        {
			AudioManager.instance.Play("footstep", 0.75f, 0.8f);
            footstepOne = false;
        }
        else
        {
			AudioManager.instance.Play("footstep", 0.75f, 1);
            footstepOne = true;
        }
    }

    public void SoundFX_Land(float Volume = 1)
    {
		AudioManager.instance.Play("footstep", Volume, 0.8f);
    }

    public void SoundFX_Slide()
    {
		AudioManager.instance.Play("slide",1f, Random.Range(0.8f, 1.2f));
    }
}
