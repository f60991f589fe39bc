/*
 * Moves a lane-based runner character and turns swipes into a jump, lane change, duck or fast
 * fall. Each Update adds forward, sideways and gravity speed into a target position, newPos, and
 * FixedUpdate then moves the rigidbody there. A bit-flag movement state and two allow flags decide
 * which input is taken. Forward speed steps through tiers on a countdown and ramps toward each new
 * tier. A collision either causes a stumble, which slows the character for a second, or a crash,
 * which stops running and raises events. Awake needs a LaneController and a TouchController in the
 * scene, and Reset then sets up the starting state.
 */
using UnityEngine;

public class RunnerCharacterController : MonoBehaviour
{
    /// <summary>
    /// Added to rayOrigin's local height: when the floor ray's hit distance is below this sum, the
    /// character counts as grounded.
    /// </summary>
    private const float GROUNDED_RAY_DISTANCE = 1f;
    /// <summary>
    /// Speed tiers in order. Reset reads the first entry, so the array must not be empty.
    /// </summary>
    public float[] forwardSpeeds;
    /// <summary>
    /// Entry i is the number of seconds spent at tier i before moving to tier i+1. It is read only
    /// while a higher tier exists, so it needs at least one entry fewer than forwardSpeeds.
    /// </summary>
    public float[] forwardSpeedIncreaseTimes;
    public float speedChangeOverTime = 10f;
    public float horizontalSpeed = 1f, blendSpeed = 1f, jumpSpeed = 1f, fastFallSpeed = 10f, duckTime = 1f, slowDownModifier = 0.5f, 
                 collisionStarsDelay = .5f,
                 swipeActivateMagnitude = 1f;
    public Animator animator, collisionStars;
    public Transform rayOrigin;
    public ParticleSystem hairParticles, dustParticles, dustLandParticles, collideParticles;
    public Animator collideEffectAnim;
    public CoinMagnet coinMagnet;
    public Transform crashScreenshotTransform, propScreenshotTransform;
    public bool isJumping = false;
    [HideInInspector]
    public AnimationEventRelay collideAnimMidPointEvent;

    /// <summary>
    /// rampFromSpeed holds the forward speed at the moment the target last changed. Update ramps by
    /// the gap between it and targetForwardSpeed.
    /// </summary>
    private float targetForwardSpeed = 1f, speedModifier = 1f, rampFromSpeed;
    private int forwardSpeedIndex = 0;
    /// <summary>
    /// Raw velocity in units per second. Movement and the Velocity property scale it by
    /// speedModifier.
    /// </summary>
    public Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Flags combined with bitwise operators, so Moving, Jumping and Ducking can be set at the same
    /// time.
    /// </summary>
    private CharacterMovementState movementState;
    private float directionBlend;
    private Rigidbody rigidBody;
    private BoxCollider charCollider;
    private LaneController laneController;
    /// <summary>
    /// Position worked out in Update and applied in FixedUpdate.
    /// </summary>
    private Vector3 newPos;
    private bool isRunning, begunRun;
    /// <summary>
    /// OnTouchMoved ignores swipes only when both allow flags are false.
    /// </summary>
    private bool allowMovementInput = true, allowSideMovement = true, isMiniGameCollision = false;
    /// <summary>
    /// X coordinate of the lane being moved to, kept inside the lane controller's left and right
    /// lanes.
    /// </summary>
    private float laneTarget;
    private bool didCollide = false;
    private bool isSlowDown = false, isFastFall = false;
    private float fsiTimer = 0.0f;
    private bool fsiTimerActive = false;
    private Vector3 rayHitPoint = Vector3.zero;
    private RaycastHit hitInfo;
    private Vector3 initialPos;
    /// <summary>
    /// Floor height used by a minigame stop. It rises at once to a higher ray hit, and falls only
    /// as far as the body goes.
    /// </summary>
    private Vector3 floorPoint = Vector3.zero;
    private Bounds runningColliderBounds, duckingColliderBounds;

    private int directionParamHash = Animator.StringToHash("direction"), jogParamHash = Animator.StringToHash("isJog");

    /// <summary>
    /// Empty default delegates mean these events can be raised with no subscribers and without a
    /// null check.
    /// </summary>
    public event System.Action CollisionImpactEvent = delegate { };
    public event System.Action CollisionEndEvent = delegate { };
    public event System.Action StumbleEvent = delegate { };
    public event System.Action SpeedChangeEvent = delegate { };

    public Vector3 Velocity
    {
        get { return velocity * speedModifier; }
    }

    public Vector3 FloorPoint
    {
        get { return floorPoint; }
    }

    public float SpeedModifier
    {
        get { return speedModifier; }
        set
        {
            speedModifier = value;
            // The animator's playback speed follows the modifier, so animation slows or speeds up
            // together with movement.
            animator.speed = speedModifier;
        }
    }

    public bool IsRunning
    {
        get { return isRunning; }
    }

    public float TargetForwardSpeed
    {
        get
        {
            // Writes the clamped value back to the field, so an index past the last tier is
            // corrected for later reads too.
            if (forwardSpeedIndex >= forwardSpeeds.Length)
                forwardSpeedIndex = forwardSpeeds.Length - 1;

            return forwardSpeeds[forwardSpeedIndex];
        }
    }

    /// <summary>
    /// Caches components and finds the lane and touch controllers. It subscribes to swipes and
    /// records both collider shapes.
    /// </summary>
    public void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        charCollider = GetComponent<BoxCollider>();
        collideAnimMidPointEvent = GetComponentInChildren<AnimationEventRelay>();

        laneController = FindObjectOfType<LaneController>();
        TouchController touchController = FindObjectOfType<TouchController>();
        touchController.defaultTouchMoveHandler += OnTouchMoved;

        initialPos = transform.position;

        runningColliderBounds = new Bounds(charCollider.center, charCollider.size);
        duckingColliderBounds = new Bounds();
        // The duck box halves the height and the centre height. For a box with size y 2 and centre
        // y 1, this gives size 1 and centre 0.5, so the bottom stays at 0 and the top drops to 1.
        duckingColliderBounds.size = new Vector3(charCollider.size.x, charCollider.size.y * 0.5f, charCollider.size.z);
        duckingColliderBounds.center = new Vector3(charCollider.center.x, charCollider.center.y * 0.5f, charCollider.center.z);
    }

    public void Start()
    {
        Reset();
    }

    /// <summary>
    /// Clears collision, slow-down and movement flags and returns the animator to idle. A full
    /// reset also returns to the spawn point and the first speed tier. A partial reset keeps z and
    /// the tier but snaps the character into laneTarget's lane at height 0.
    /// </summary>
    public void Reset(bool resetToInitialState = true)
    {
        SpeedModifier = 1f;
        velocity = Vector3.zero;

        didCollide = false;
        charCollider.enabled = true;
        isSlowDown = false;
        isFastFall = false;
        isMiniGameCollision = false;

        EnableCoinMagnet(false);

        UnsetState(CharacterMovementState.Moving);
        UnsetState(CharacterMovementState.Jumping);
        UnsetState(CharacterMovementState.Ducking);

        SetState(CharacterMovementState.Idle);

        animator.Play("idle");
        animator.SetBool("duck", false);
        animator.SetFloat(jogParamHash, 0f);
        animator.ResetTrigger("begin");
        animator.ResetTrigger("end");
        animator.ResetTrigger("jump");
        animator.ResetTrigger("land");
        animator.ResetTrigger("stumble");
        animator.ResetTrigger("collide");
        animator.ResetTrigger("jumpSplat");
        animator.ResetTrigger("jumpSplatFallBack");
        animator.ResetTrigger("stopForGame");

        // Rewinds the stars to their emerge clip and hides them. A crash shows them again after
        // collisionStarsDelay.
        collisionStars.Play("emerge");
        collisionStars.gameObject.SetActive(false);

        if (resetToInitialState)
        {
            begunRun = false;
            newPos = initialPos;
            floorPoint = newPos;
            laneTarget = 0f;
            transform.position = initialPos;

            StopForwardSpeedIncreaseTimer();
            forwardSpeedIndex = 0;
            targetForwardSpeed = forwardSpeeds[0];
            // Raised only on a full reset, because only then does the tier change.
            SpeedChangeEvent();
        }
        else
        {
            newPos.x = laneTarget;
            newPos.y = 0;
            transform.position = new Vector3(laneTarget, 0, transform.position.z);
        }
    }

    /// <summary>
    /// Each frame: direction blend, speed tier timer, floor ray, forward ramp, gravity, grounding,
    /// integration into newPos, lane and jump completion, clamping, then floorPoint.
    /// </summary>
    public void Update()
    {
        UpdateBlend();

        if (fsiTimerActive)
            UpdateForwardSpeedIncreaseTimer();

        if (didCollide)
        {
            allowMovementInput = false;
            allowSideMovement = false;
        }

        LayerMask floorMask = 1 << LayerMask.NameToLayer("Floor");

        // Raycast to the floor, via a set position under the bottom of the player.
        if (Physics.Raycast(rayOrigin.position, Vector3.down, out hitInfo, 100f, floorMask))
        {
            if (IsState(CharacterMovementState.Jumping))
            {
                isJumping = true;

                // Only update the hit point when the player has jumped to a level above the floor.
                if (hitInfo.point.y < transform.position.y + 0.5f)
                {
                    rayHitPoint = hitInfo.point;
                }
            }
            else
            {
                rayHitPoint = hitInfo.point;
            }
        }

        if (isRunning)
        {
            // Within 0.01 of the target, the speed snaps to it exactly instead of taking another
            // fractional step.
            if (Mathf.Abs(velocity.z - targetForwardSpeed) < 0.01f)
            {
                velocity.z = targetForwardSpeed;
            }
            else
            {
                // Ramps toward the target by a fixed fraction of the gap between the target and
                // the speed when it was set, so a change takes about speedChangeOverTime seconds.
                // For example, tiers 10 to 14 over 10 s add 0.4 per second. When slowed, the
                // divisor is 1 and the change lands in about a second.
                velocity.z += (targetForwardSpeed - rampFromSpeed) * (Time.deltaTime / (isSlowDown ? 1f : speedChangeOverTime));
            }
        }

        // Gravity is added every frame, including on the ground. The grounded check below then
        // cancels its vertical effect.
        velocity += Physics.gravity * speedModifier * Time.deltaTime;

        if (!IsState(CharacterMovementState.Jumping))
        {
            // hitInfo holds the last successful floor raycast, so on a frame with no hit this test
            // uses the distance from an earlier frame.
            if (hitInfo.distance < rayOrigin.localPosition.y + GROUNDED_RAY_DISTANCE)
            {
                velocity.y = 0;          // zero the falling effect of gravity (just for use with positioning, not the velocity that's passed in to the animator)
            }
        }

        // Scaled again by speedModifier, so a modifier of 0.5 halves the distance covered in each
        // frame.
        newPos += velocity * speedModifier * Time.deltaTime;

        if (!IsState(CharacterMovementState.Jumping))
        {
            if (hitInfo.distance < rayOrigin.localPosition.y + GROUNDED_RAY_DISTANCE) // Only update Y position of character when they are grounded
            {
                newPos.y = rayHitPoint.y;
            }
        }

        // A lane change is done once x passes the target. The completion handler then snaps x
        // exactly onto the lane.
        if (IsMovingLeft() && newPos.x < laneTarget)
        {
            OnMoveLeftComplete();
        }
        else if (IsMovingRight() && newPos.x > laneTarget)
        {
            OnMoveRightComplete();
        }

        if (IsState(CharacterMovementState.Jumping) && newPos.y < rayHitPoint.y)
        {
            // At the floor, not only below it: the body never goes below height 0.
            if (transform.position.y <= rayHitPoint.y)
                OnJumpComplete();
        }

        // Keeps the character between the outer lanes and between heights 0 and 100, whatever the
        // velocity.
        newPos.x = Mathf.Clamp(newPos.x, laneController.leftLane, laneController.rightLane);
        newPos.y = Mathf.Clamp(newPos.y, 0, 100.0f);

        // A higher floor hit raises floorPoint at once. It is lowered only to the body's own
        // height when the body is below it.
        if (rayHitPoint.y > floorPoint.y)
        {
            floorPoint.y = rayHitPoint.y;
        }
        else if (transform.position.y < floorPoint.y)
        {
            floorPoint.y = transform.position.y;
        }

        // Force the land animation when no movement state is active but the jump animation is still playing
        if (movementState == CharacterMovementState.Idle)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("jump"))
            {
                animator.SetBool("land", true);
            }
        }
    }

    /// <summary>
    /// Moves the rigidbody to the position Update computed, inside the physics step.
    /// </summary>
    public void FixedUpdate()
    {
        rigidBody.MovePosition(newPos);
    }

    /// <summary>
    /// Leans the blend toward -1 while moving left and +1 while moving right. Otherwise it eases
    /// back to 0 without passing it. With blendSpeed 1, going from 0 to a full lean takes one
    /// second.
    /// </summary>
    private void UpdateBlend()
    {
        if (IsMovingLeft())
        {
            directionBlend -= Time.deltaTime * blendSpeed;
        }
        else if (IsMovingRight())
        {
            directionBlend += Time.deltaTime * blendSpeed;
        }
        else if (directionBlend < 0)
        {
            directionBlend += Time.deltaTime * blendSpeed;
            if (directionBlend > 0)
                directionBlend = 0;
        }
        else if (directionBlend > 0)
        {
            directionBlend -= Time.deltaTime * blendSpeed;
            if (directionBlend < 0)
                directionBlend = 0;
        }

        directionBlend = Mathf.Clamp(directionBlend, -1f, 1f);

        animator.SetFloat(directionParamHash, directionBlend);
    }

    /// <summary>
    /// Accepts a swipe only when its movement, rescaled from the touch's own interval to this
    /// frame's interval, is longer than swipeActivateMagnitude percent of the screen width. For
    /// example, a width of 1000 and a magnitude of 1 need more than 10 pixels.
    /// </summary>
    public void OnTouchMoved(TouchData touch)
    {
        if (!allowMovementInput && !allowSideMovement)
            return;

        if ((touch.deltaPosition * (Time.deltaTime / touch.deltaTime)).magnitude > Screen.width * (swipeActivateMagnitude * 0.01f))
        {
            Vector3 normalizedDir = touch.deltaPosition.normalized;
            // The angle from straight up picks the action: under 45° is up, 45° to under 135° is
            // sideways by the sign of x, and anything else is down.
            float deltaAngle = Vector3.Angle(Vector3.up, normalizedDir);
            float xSign = Mathf.Sign(normalizedDir.x);

            if (deltaAngle < 45f)		// Swipe Up
            {
                Jump();
            }
            else if (deltaAngle >= 45f && deltaAngle < 135f)
            {
                if (xSign < 0)		// Swipe Left
                {
                    MoveLeft();
                }
                else		// Swipe Right
                {
                    MoveRight();
                }
            }
            else		// Swipe Down
            {
                // Only perform 'FastFall' if the character is currently in the JUMP state. If not, perform 'Duck'
                if (IsState(CharacterMovementState.Jumping))
                {
                    FastFall();
                }
                else
                {
                    Duck();
                }
            }
        }
    }

    public void EnableCoinMagnet(bool enable)
    {
        coinMagnet.EnableMagnet(enable);
    }

    /// <summary>
    /// Starts the tier countdown only on the first run after a full reset, so a later restart keeps
    /// the timer's state. Forward speed jumps straight to the current tier with no ramp.
    /// </summary>
    public void StartRunning()
    {
        if (!begunRun)
        {
            begunRun = true;
            StartForwardSpeedIncreaseTimer();
        }

        isRunning = true;
        allowMovementInput = true;
        allowSideMovement = true;

        isMiniGameCollision = false;

        targetForwardSpeed = forwardSpeeds[forwardSpeedIndex];
        velocity.z = targetForwardSpeed;
        dustParticles.Play();

        animator.SetBool("begin", true);

        AudioManager.Play("sfx_runner_footsteps");
    }

    /// <summary>
    /// Clears only the forward and sideways speed, so a jump in progress still finishes under
    /// gravity.
    /// </summary>
    public void StopRunning()
    {
        isRunning = false;
        allowMovementInput = false;
        allowSideMovement = false;

        velocity.z = 0;
        velocity.x = 0;

        dustParticles.Stop();

        AudioManager.Stop("sfx_loop");
    }

    /// <summary>
    /// Begins a one-lane move left unless a move is already in progress, no lane exists to the
    /// left, or a BlockMovement collider lies within one lane width.
    /// </summary>
    public void MoveLeft()
    {
        // Player already moving to a desired destination, so don't allow any more movements yet
        if (!allowSideMovement)
            return;

        // If out of lanes to move to
        if (laneTarget - laneController.laneWidth < laneController.leftLane)
            return;

        Debug.DrawRay(transform.position + Vector3.up, -transform.right * laneController.laneWidth, Color.red, 1f);

        // If another lane exists to move to, but the action is blocked due to a collidable object
        if (Physics.Raycast(transform.position + Vector3.up, -transform.right, laneController.laneWidth, 1 << LayerMask.NameToLayer("BlockMovement")))
            return;

        // Blocks further lane changes until OnMoveLeftComplete runs in Update.
        allowSideMovement = false;

        SetState(CharacterMovementState.Moving);
        AudioManager.Play("sfx_runner_changelanel");
        velocity.x = -horizontalSpeed;
        laneTarget -= laneController.laneWidth;
        laneTarget = Mathf.Clamp(laneTarget, laneController.leftLane, laneController.rightLane);
        hairParticles.Play();
    }

    /// <summary>
    /// Ends the move exactly on the lane, stops the sideways speed and lets the next lane change
    /// start.
    /// </summary>
    private void OnMoveLeftComplete()
    {
        UnsetState(CharacterMovementState.Moving);
        newPos.x = laneTarget;	//force into target position
        velocity.x = 0;
        allowSideMovement = true;
        hairParticles.Stop();
    }

    /// <summary>
    /// Mirror of MoveLeft, going toward the right lane.
    /// </summary>
    public void MoveRight()
    {
        // Player already moving to a desired destination, so don't allow any more movements yet
        if (!allowSideMovement)
            return;

        // If out of lanes to move to
        if (laneTarget + laneController.laneWidth > laneController.rightLane)
            return;

        Debug.DrawRay(transform.position + Vector3.up, transform.right * laneController.laneWidth, Color.red, 1f);

        // If another lane exists to move to, but the action is blocked due to a collidable object
        if (Physics.Raycast(transform.position + Vector3.up, transform.right, laneController.laneWidth, 1 << LayerMask.NameToLayer("BlockMovement")))
            return;

        allowSideMovement = false;

        SetState(CharacterMovementState.Moving);
        AudioManager.Play("sfx_runner_changelaner");
        velocity.x = horizontalSpeed;
        laneTarget += laneController.laneWidth;
        laneTarget = Mathf.Clamp(laneTarget, laneController.leftLane, laneController.rightLane);
        hairParticles.Play();
    }

    private void OnMoveRightComplete()
    {
        UnsetState(CharacterMovementState.Moving);
        newPos.x = laneTarget;	//force into target position
        velocity.x = 0;
        allowSideMovement = true;
        hairParticles.Stop();
    }

    /// <summary>
    /// A jump during a duck ends the duck first, which restores the full-height collider. A second
    /// jump while airborne does nothing.
    /// </summary>
    public void Jump()
    {
        if (IsState(CharacterMovementState.Ducking))
        {
            OnDuckComplete();
        }

        if (!IsState(CharacterMovementState.Jumping))
        {
            allowMovementInput = false;

            animator.SetBool("land", false);

            SetState(CharacterMovementState.Jumping);
            animator.SetBool("jump", true);
            hairParticles.Play();
            dustParticles.Stop();
            // Start speed going up. Gravity in Update slows it, and OnJumpComplete runs once the
            // character is back on the floor.
            velocity.y = jumpSpeed;
            AudioManager.Play("sfx_jump");
            AudioManager.Stop("sfx_loop");
        }
    }

    /// <summary>
    /// A crash in the air finishes here. Collide left the collision response for the landing, so
    /// the fall-back animation, the stars and CollisionEndEvent all come now. A fast fall turns
    /// into a duck on landing.
    /// </summary>
    private void OnJumpComplete()
    {
        isJumping = false;

        if (didCollide)
        {
            animator.SetTrigger("jumpSplatFallBack");
            Utility.PerformAction(this, collisionStarsDelay, delegate { collisionStars.gameObject.SetActive(true); });
            OnCollisionResponseEnd();
        }
        else
        {
            animator.SetBool("land", true);
            allowMovementInput = true;
            dustParticles.Play();

            AudioManager.Play("sfx_runner_footsteps");
        }

        UnsetState(CharacterMovementState.Jumping);
        newPos.y = rayHitPoint.y;
        velocity.y = 0;
        hairParticles.Stop();

        if (!isMiniGameCollision)
            dustLandParticles.Play();

        if (isFastFall)
        {
            isFastFall = false;
            Duck();
        }

        AudioManager.Play("sfx_land");
    }

    /// <summary>
    /// Ignored in the air and while already ducking. Otherwise it shrinks the collider and starts
    /// the duck timer.
    /// </summary>
    public void Duck()
    {
        if (IsState(CharacterMovementState.Jumping))
            return;

        if (!IsState(CharacterMovementState.Ducking))
        {
            allowMovementInput = false;

            SetState(CharacterMovementState.Ducking);
            animator.SetBool("duck", true);
            hairParticles.Play();
            AudioManager.Play("sfx_slide");

            SetDuckColliderShape();

            // The duck ends by timer after duckTime. A jump ends it early through OnDuckComplete,
            // which cancels the timer, so it cannot end a later duck.
            Utility.PerformAction(this, duckTime, delegate { OnDuckComplete(); }, "duck");
        }
    }

    private void OnDuckComplete()
    {
        Utility.CancelAction(this, "duck");
        UnsetState(CharacterMovementState.Ducking);
        SetRunningColliderShape();

        animator.SetBool("duck", false);
        animator.SetBool("land", false);

        allowMovementInput = true;
        hairParticles.Stop();
    }

    /// <summary>
    /// Adds to a fall that is already under way, or replaces upward speed. With fastFallSpeed 10, a
    /// vertical speed of 3 becomes -10, and -4 becomes -14.
    /// </summary>
    private void FastFall()
    {
        isFastFall = true;

        if (velocity.y < 0)
        {
            velocity.y -= fastFallSpeed;
        }
        else
        {
            velocity.y = -fastFallSpeed;
        }
    }

    /// <summary>
    /// Ramps forward speed toward the current tier times slowDownModifier, then after one second
    /// ramps back to the tier. With tier 10 and modifier 0.5, the first target is 5.
    /// </summary>
    private void Stumble()
    {
        animator.SetTrigger("stumble");
        AudioManager.Play("sfx_runner_stumble");
        rampFromSpeed = velocity.z;
        targetForwardSpeed = forwardSpeeds[forwardSpeedIndex] * slowDownModifier;
        Utility.PerformAction(this, 1, delegate { rampFromSpeed = velocity.z; targetForwardSpeed = forwardSpeeds[forwardSpeedIndex]; });
        StumbleEvent();
    }

    /// <summary>
    /// Turns off the collider so that no more collision callbacks come. It also stops running and
    /// places the body against the near z face of the obstacle's bounds.
    /// </summary>
    private void Collide(Collision other)
    {
        didCollide = true;
        charCollider.enabled = false;

        StopRunning();

        // Force player right up to the impact point (prevent floating)
        Vector3 position = transform.position;
        // Centre minus extents is the minimum z of the obstacle's bounds. For a centre of 20 and
        // an extent of 1, the body is placed at z 19.
        position.z = other.collider.bounds.center.z - other.collider.bounds.extents.z;
        newPos = position;


        // In the air, the vertical speed is zeroed so the body drops under gravity alone.
        // OnJumpComplete then plays the fall-back and ends the response.
        if (IsState(CharacterMovementState.Jumping))
        {
            velocity.y = 0;
            animator.SetTrigger("jumpSplat");

            Debug.Log("Collided with " + other.gameObject.name + other.gameObject.tag);
        }
        else
        {
            animator.SetTrigger("collide");

            Utility.PerformAction(this, collisionStarsDelay, delegate { collisionStars.gameObject.SetActive(true); });
            OnCollisionResponseEnd();
        }

        collideParticles.Play();
        collideEffectAnim.Play("collide_anim");

        AudioManager.Stop("music");
        AudioManager.Play("sfx_runner_gameover");

        CollisionImpactEvent();
    }

    /// <summary>
    /// Chooses between stumble and crash. A side clip during a lane change causes a stumble. That
    /// needs the body to be within 0.8 lane widths of the target (1.6 for a width of 2) and a
    /// 0.5-radius sphere cast along the target lane to find no Obstacle.
    /// </summary>
    public void OnCollisionEnter(Collision other)
    {
        Debug.Log("Player collided with " + other.gameObject.name);

        bool stumble = false;

        if (IsMovingLeft() || IsMovingRight())
        {
            if (Mathf.Abs(laneTarget - transform.position.x) < laneController.laneWidth * 0.8f)
            {
                if (!Physics.SphereCast(new Ray(new Vector3(laneTarget, transform.position.y + 0.5f, transform.position.z - 1f), Vector3.forward), 0.5f, 2f, 1 << LayerMask.NameToLayer("Obstacle")))
                {
                    stumble = true;
                }
            }
        }

        if (stumble)
        {
            Stumble();
        }
        else
        {
            // Any other tag crashes. JumpToDie objects crash only when the first contact normal
            // points downward, and are ignored otherwise.
            if (other.collider.tag != "JumpToDie")
            {
                Collide(other);
            }
            else if (other.contacts[0].normal.y < 0)
            {
                Collide(other);
            }
        }
    }

    private void OnCollisionResponseEnd()
    {
        CollisionEndEvent();
    }

    /// <summary>
    /// Stops the run for a minigame without the crash handling. It puts the body at floor height,
    /// and the flag suppresses the landing dust.
    /// </summary>
    public void OnMiniGameCollision()
    {
        isMiniGameCollision = true;
        StopRunning();
        velocity.y = 0;
        newPos.y = FloorPoint.y;

        animator.SetTrigger("stopForGame");
        AudioManager.Stop("sfx_loop");
    }

    /// <summary>
    /// The state helpers treat movementState as a bit set: SetState ORs a flag in, UnsetState masks
    /// it out, and IsState tests it.
    /// </summary>
    private void SetState(CharacterMovementState state)
    {
        movementState |= state;
    }

    private void UnsetState(CharacterMovementState state)
    {
        movementState = movementState & ~state;
    }

    private bool IsState(CharacterMovementState state)
    {
        return (movementState & state) != 0;
    }

    /// <summary>
    /// Direction comes from the sign of the sideways speed, which only MoveLeft and MoveRight set
    /// while Moving.
    /// </summary>
    private bool IsMovingLeft()
    {
        return IsState(CharacterMovementState.Moving) && velocity.x < 0;
    }

    private bool IsMovingRight()
    {
        return IsState(CharacterMovementState.Moving) && velocity.x > 0;
    }

    private void StartForwardSpeedIncreaseTimer()
    {
        // The timer is started only while a higher tier exists, so the last tier never starts a
        // countdown and the timer stops there.
        if (forwardSpeedIndex < forwardSpeeds.Length - 1)
        {
            fsiTimer = forwardSpeedIncreaseTimes[forwardSpeedIndex];
            fsiTimerActive = true;
        }
        else
        {
            StopForwardSpeedIncreaseTimer();
        }
    }

    private void StopForwardSpeedIncreaseTimer()
    {
        fsiTimerActive = false;
    }

    /// <summary>
    /// The countdown stops while not running or while the object is inactive. When it runs out, the
    /// character moves up a tier and the next countdown starts.
    /// </summary>
    private void UpdateForwardSpeedIncreaseTimer()
    {
        if (isRunning && gameObject.activeInHierarchy)
        {
            fsiTimer -= Time.deltaTime;
            if (fsiTimer <= 0f)
            {
                // The speed now is kept so Update can ramp by the gap between it and the new tier.
                rampFromSpeed = velocity.z;

                ++forwardSpeedIndex;
                if (forwardSpeedIndex >= forwardSpeeds.Length)
                    forwardSpeedIndex = forwardSpeeds.Length - 1;

                // While slowed, only the index moves forward, and the target speed stays where it
                // is.
                if (!isSlowDown)
                    targetForwardSpeed = forwardSpeeds[forwardSpeedIndex];

                StartForwardSpeedIncreaseTimer();

                SpeedChangeEvent();
            }
        }
    }

    /// <summary>
    /// Restores the box recorded in Awake, which undoes SetDuckColliderShape.
    /// </summary>
    private void SetRunningColliderShape()
    {
        charCollider.size = runningColliderBounds.size;
        charCollider.center = runningColliderBounds.center;
    }

    private void SetDuckColliderShape()
    {
        charCollider.size = duckingColliderBounds.size;
        charCollider.center = duckingColliderBounds.center;
    }
}
