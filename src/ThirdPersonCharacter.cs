/*
 * Drives a Unity player character through its Rigidbody and one of two Animators, switching
 * between ground movement and swimming. Move is the per-call entry point: it refreshes water and
 * ground state with casts, turns underwater fog on or off, then either hands off to Swim or turns
 * input into turn and forward amounts that HandleMovement and UpdateAnimator use. Update applies
 * the stored turn every frame, and OnAnimatorMove turns root motion into Rigidbody velocity while
 * grounded. The flags inWater, onWater and isGrounded and the countdown toNextWaterCheck are
 * shared by these methods, so the checks must run before movement in each Move call. The remaining
 * public methods set animator parameters for attacks, crafting, taking items and switching between
 * the first- and third-person models.
 */
using System;
using DG.Tweening;
using BelnoFen.Utility;
using UniRx;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.ImageEffects;
using Random = UnityEngine.Random;

public class ThirdPersonCharacter : MonoBehaviour
{
    private Transform m_Cam;
    public Animator m_AnimatorFirst, m_AnimatorThird;

    /// <summary>
    /// Every animator write in this class goes through this property, so it targets the
    /// first-person animator while isStrafing is true and the third-person one otherwise.
    /// SetAnimator copies the shared parameters across when the flag flips.
    /// </summary>
    public Animator m_Animator
    {
        get {
            return  (isStrafing) ? m_AnimatorFirst : m_AnimatorThird;
        }
    }

    public GameObject modelFirst, modelThird;

    public Transform CameraPaviotFirst;
    public Transform CameraPaviotThird;
    public Transform CapsuleCollider;
    public Transform BoxCollider;
    public ParticleSystem Bubbles;
    public ParticleSystem WaterSplash;
    public ParticleSystem WaterTrail;

    public EquipmentController EquipmentController;

    [Header("Turn Speed")] [SerializeField] private float m_MovingTurnSpeed = 360;
    [SerializeField] private float m_StationaryTurnSpeed = 180;


    [Header("Move Speed")] [SerializeField] private float m_RunCycleLegOffset = 0.2f;
    [SerializeField] private float m_MoveSpeedMultiplier = 1f;
    [SerializeField] private float m_AnimSpeedMultiplier = 1f;


    [Header("Gravity")] [SerializeField] private float m_GravityMultiplier = 1f;
    [SerializeField] private float m_JumpPower = 12f;
    [SerializeField] private float m_GroundCheckRadius = 1f;
    [SerializeField] private float m_WalkGroundCheckDistance = 1f;
    [SerializeField] private float m_AirGroundCheckDistance = 1f;


    private CapsuleCollider m_CapsuleCollider;
    private Rigidbody m_Rigidbody;
    /// <summary>
    /// inWater marks swimming below the surface and onWater floating at it. CheckWaterStatus sets
    /// at most one of them, and Move routes to Swim while either is set.
    /// </summary>
    public bool inWater, onWater;
    public bool isGrounded = false;
    public bool isMovig = false;
    public bool isStrafing;
    public bool isAttack;
    public bool jumping;
    public bool inButtle;
    public bool isSwitchingWeapon;
    private Vector3 _groundNormal;
    /// <summary>
    /// Current sphere-cast length, switched to the walk distance when grounded and to the air
    /// distance when airborne or jumping.
    /// </summary>
    private float m_groundCheckDistance = 1f;
    private const float k_Half = 0.5f;
    private float m_TurnAmount;
    private float m_ForwardAmount;
    private float m_waterCheckDistance = 100f;

    private bool isGroundedPrev;
    /// <summary>
    /// Holds isMovig from the previous UpdateAnimator call. Move zeroes the velocity on the call
    /// where the two differ.
    /// </summary>
    private bool isMovigPrev;

    private bool _weaponHided;

    private JoystickController _joystickController;

    private bool isFog = false;

    private float swimAngle;

    private bool _toWaterLineAnimation;

    /// <summary>
    /// Set when Swim clears the weapons, so they are re-equipped only once later, either in Swim
    /// when the character stops or in Move back on land.
    /// </summary>
    private bool _weaponDisabled;

    /// <summary>
    /// Scene fog captured by AddUnderwaterEffect and written back by RemoveUnderwaterEffect.
    /// </summary>
    private bool _defaultFog;
    private Color _defaultFogColor;
    private float _defaultFogDensity;
    private float _defaultFogStartDistance;
    private FogMode _defaultFogMode;
    /// <summary>
    /// Set by Swim. RemoveAllWaterEffect does nothing unless it is set, so the land cleanup runs
    /// once after each spell in the water.
    /// </summary>
    private bool _waterEffect = false;

    /// <summary>
    /// World height of the water object hit by the latest upward ray, reset to 0 on leaving water.
    /// Move compares the camera height to it to toggle the underwater fog.
    /// </summary>
    public float _waterLine;
    /// <summary>
    /// Countdown in seconds. CheckWaterStatus casts only once it is below zero, so setting it to
    /// 0.5 or 1.5 pauses water detection. While it is still running on land, Move keeps the
    /// character grounded.
    /// </summary>
    private float toNextWaterCheck;

    private int _waterlayer;
    private int _animalLayer;

    private void Start()
    {
        m_Cam = Camera.main.transform;
        m_CapsuleCollider = GetComponent<CapsuleCollider>();
        m_Rigidbody = GetComponent<Rigidbody>();
        // GetMask returns a bit mask rather than a layer index, which is the form the raycast
        // layerMask argument expects.
        _waterlayer = LayerMask.GetMask("Water");
        _animalLayer = LayerMask.GetMask("NPC");
    }


    public void OnAnimatorMove()
    {
        // Time.deltaTime > 0 keeps a paused frame from dividing by zero. Example: 0.05 units of
        // root motion over 0.02 s with multiplier 1 gives 2.5 units per second.
        if (isGrounded && Time.deltaTime > 0)
        {
            Vector3 velocity = (m_Animator.deltaPosition * m_MoveSpeedMultiplier) / Time.deltaTime;

            m_Rigidbody.ResetInertiaTensor();
            // Keeps the Rigidbody's own vertical speed so gravity and jumps are not overwritten by
            // the animation's motion.
            velocity.y = m_Rigidbody.velocity.y;
            m_Rigidbody.velocity = velocity;
        }
    }

    public void Update()
    {
        // Turning runs every frame from the m_TurnAmount last set by Move, or zeroed by Swim.
        ApplyExtraTurnRotation();
    }

    public void Move(Vector2 InputAxis, bool isRun)
    {
        // The water check runs first so a water state found on this call sends control straight to
        // Swim.
        CheckWaterStatus();
        CheckGroundStatus();
        var camPos = m_Cam.position;

        // The camera height, not the character's, decides the fog, so the effect follows the view
        // as it crosses the surface. While _waterLine is 0, a camera below height 0 also triggers
        // it.
        if (camPos.y < _waterLine)
        {
            AddUnderwaterEffect();
        }
        else
        {
            RemoveUnderwaterEffect();
        }

        if (inWater || onWater)
        {
            // Looked up lazily on the first call that finds water, then reused.
            if (_joystickController == null)
                _joystickController = SceneController.instance.panelController.GetComponent<JoystickController>();

            _joystickController.SetBuildOff();
            MyPlayer.instance.UnEquipTorch();
            Swim();
            return;
        }
        else
        {
            // On land, RigidbodyAddGravity adds (10 - 1) times gravity on top of the Rigidbody's
            // own gravity.
            m_GravityMultiplier = 10;

            // Once the countdown has expired, RemoveAllWaterEffect tidies the water visuals and
            // colliders. While it still runs, the character is forced grounded and any weapons
            // Swim cleared come back.
            if (toNextWaterCheck < 0) RemoveAllWaterEffect();
            else
            {
                isGrounded = true;

                if (_weaponDisabled)
                {
                    EquipmentController.ReEquipWeapons();
                    _weaponDisabled = false;
                }
            }
        }

        // Undoes Swim turning gravity off.
        m_Rigidbody.useGravity = true;
        m_Rigidbody.isKinematic = false;


        // convert the world relative moveInput vector into a local-relative
        // turn amount and forward amount required to head in the desired
        // direction.
        Vector3 desiredMove = GetDesiredMove(InputAxis);
        // Normalizing before and after the ground projection gives a unit vector on slopes too.
        // Zero input stays zero, because Unity normalizes a near-zero vector to zero.
        desiredMove = transform.InverseTransformDirection(desiredMove).normalized;
        desiredMove = Vector3.ProjectOnPlane(desiredMove, _groundNormal);
        desiredMove.Normalize();
        // Walking or being in battle halves the vector, so Forward tops out at 0.5 for the
        // animator.
        if (!isRun || inButtle)
        {
            desiredMove *= 0.5f;
        }

        // Example: pushing right with the character facing the camera's forward gives a local move
        // of (1,0,0), a turn of Atan2(1,0) ≈ 1.571 and a forward amount of 0.
        m_TurnAmount = GetTurnAmount(desiredMove);
        m_ForwardAmount = desiredMove.z;


        // pass all parameters to the character control script

        HandleMovement(jumping);
        // The magnitude is 0 without input, which UpdateAnimator reads as not moving.
        UpdateAnimator(desiredMove.magnitude);

        // Jump only raises the flag. It is cleared here after one use, so one press gives one
        // jump.
        jumping = false;

        // Zeroes the velocity on the call where movement starts or stops.
        if (isMovig != isMovigPrev) m_Rigidbody.velocity = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Moves the character by stepping its transform rather than through physics, with gravity off
    /// and the Rigidbody velocity cleared on each call.
    /// </summary>
    private void Swim()
    {
        m_Rigidbody.useGravity = false;
        m_GravityMultiplier = 0;
        m_TurnAmount = 0;


        SceneController.instance.panelInteraction.OnWaterEnter();
        _waterEffect = true;

        // Reads the input axes itself instead of using the InputAxis passed to Move.
        float vert = CrossPlatformInputManager.GetAxis("Vertical");
        float horiz = CrossPlatformInputManager.GetAxis("Horizontal");

        Vector3 swimVelocity = Vector3.zero;
        if (m_Cam != null)
        {
            swimVelocity = m_Cam.transform.forward * vert + m_Cam.transform.right * horiz;
        }

        // Counts only camera-relative horizontal input, read before the up/down axis is added.
        isMovig = swimVelocity.sqrMagnitude > 0.1f;

        var vertUpDown = CrossPlatformInputManager.GetAxis("SwimmingVirtualAxis");
        swimVelocity += Vector3.up * vertUpDown;
        // Eases toward 40 per unit of vertical input, with the sign flipped. Full down input of -1
        // targets +40, which UpdateSwimmingRotation uses as the pitch limit.
        swimAngle = Mathf.Lerp(swimAngle, -vertUpDown * 40, Time.deltaTime * 5);

        // Cleared because the position is stepped by hand below.
        m_Rigidbody.velocity = new Vector3(0, 0, 0);

        if (onWater)
        {
            // At the surface, zero or upward vertical input is flattened so the character stays
            // level. Only downward input dives.
            if (vertUpDown >= 0)
            {
                swimVelocity = new Vector3(swimVelocity.x, 0, swimVelocity.z);
                swimAngle = 0;
            }
            else
            {
                // Diving pauses water detection for 0.5 s while a 0.5 s tween moves the character
                // 3 units down. It also refills oxygen and sets the submerged state directly.
                toNextWaterCheck = 0.5f;
                // snap to under water

                DOTween.Kill(transform);
                _toWaterLineAnimation = false;
                transform.DOBlendableLocalMoveBy(-Vector3.up * 3, 0.5f).Play();
                SceneController.instance.panelInteraction.UnderWaterSwimming();
                MyPlayer.instance.AddOxygen(MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_OXYGEN));
                PlayerSound.instance.sndSwimDown.play(0);
                inWater = true;
                onWater = false;
                return;
            }

            // Bubbles only show below the surface.
            if (MyGameManager.qualityLevel > 1)
                Bubbles.gameObject.SetActive(false);

            if (swimVelocity.magnitude > 0.1f)
            {
                if (MyGameManager.qualityLevel > 1)
                {
                    WaterSplash.gameObject.SetActive(true);
                    WaterTrail.gameObject.SetActive(true);
                    var waterTrailEmission = WaterTrail.emission;
                    waterTrailEmission.rate = 15;
                }

                if (!inButtle)
                {
                    if (!_weaponDisabled)
                    {
                        EquipmentController.ClearWeapons();
                        _weaponDisabled = true;
                    }
                }
            }
            else
            {
                if (MyGameManager.qualityLevel > 1)
                {
                    WaterSplash.gameObject.SetActive(false);
                    var waterTrailEmission = WaterTrail.emission;
                    waterTrailEmission.rate = 5;
                }

                if (_weaponDisabled)
                {
                    EquipmentController.ReEquipWeapons();
                    _weaponDisabled = false;
                }
            }

            // Keeps the character at most 13 units below the water line, the same height
            // CheckWaterStatus tweens to when surfacing. Example: with _waterLine 20, y 5 gives 18
            // < 20, so y is raised to 7.
            if (transform.position.y + 13 < _waterLine)
            {
                transform.position = new Vector3(transform.position.x, _waterLine - 13, transform.position.z);
            }
        }
        else
        {
            // Underwater, bubbles show only above quality 1, and the splash and trail are off.
            if (MyGameManager.qualityLevel > 1)
                Bubbles.gameObject.SetActive(true);
            else
                Bubbles.gameObject.SetActive(false);

            WaterSplash.gameObject.SetActive(false);
            var waterTrailEmission = WaterTrail.emission;
            waterTrailEmission.rate = 0;

            // Moving clears the weapons unless in battle, and stopping brings them back.
            if (swimVelocity.magnitude > 0.1f)
            {
                if (!inButtle)
                {
                    if (!_weaponDisabled)
                    {
                        EquipmentController.ClearWeapons();
                        _weaponDisabled = true;
                    }
                }
            }
            else
            {
                if (_weaponDisabled)
                {
                    EquipmentController.ReEquipWeapons();
                    _weaponDisabled = false;
                }
            }
        }

        // Each call steps half the velocity vector with no deltaTime factor, so swim speed depends
        // on how often Move is called.
        transform.position += swimVelocity / 2;

        UpdateSwimmingRotation(swimVelocity);

        m_ForwardAmount = swimVelocity.magnitude;
        // Forced true so the animator does not treat swimming as falling.
        isGrounded = true;

        // Passing 0 makes UpdateAnimator set isMovig false and report no land movement to the
        // sound. The swim sounds below use m_ForwardAmount instead.
        UpdateAnimator(0);
        
        var move = m_ForwardAmount > 0.1f;
        
        if (onWater)
        {
            PlayerMoveSound.instance.SetInWaterSwim(false);
            PlayerMoveSound.instance.SetOnWaterSwim(move);
        }
        else
        {
            PlayerMoveSound.instance.SetOnWaterSwim(false);
            PlayerMoveSound.instance.SetInWaterSwim(move);
        }
    }

    public void AddUnderwaterEffect()
    {
        // The isFog guard means the scene fog is saved only once per dive, so repeat calls do not
        // overwrite the saved values with the underwater ones.
        if (!isFog)
        {
            SceneController.instance.UnderwaterPanel.SetUnderwaterEffect(true);

            // Saves the scene fog at any quality, since RemoveUnderwaterEffect always restores
            // it; only above quality 1 is it overridden.
            _defaultFog = RenderSettings.fog;
            _defaultFogColor = RenderSettings.fogColor;
            _defaultFogDensity = RenderSettings.fogDensity;
            _defaultFogStartDistance = RenderSettings.fogStartDistance;
            _defaultFogMode = RenderSettings.fogMode;

            if (MyGameManager.qualityLevel > 1)
            {
                RenderSettings.fog = true;
                RenderSettings.fogColor = new Color(0, 0.4f, 0.5f, 0.2f);
                RenderSettings.fogDensity = 0.005f;
                RenderSettings.fogStartDistance = 0.00f;
            }

            isFog = true;
            SceneIsland.instance.averageFPS.cameraClipLayer.UnderwaterClipLayer();
        }
    }

    public void RemoveUnderwaterEffect()
    {
        // Does nothing unless AddUnderwaterEffect ran since the last restore.
        if (isFog)
        {
            isFog = false;

            if (m_Cam.GetComponent<GlobalFog>() != null)
                m_Cam.GetComponent<GlobalFog>().enabled = false;

            SceneIsland.instance.averageFPS.cameraClipLayer.DefaultClipLayer();
            RenderSettings.fog = _defaultFog;
            RenderSettings.fogColor = _defaultFogColor;
            RenderSettings.fogDensity = _defaultFogDensity;
            RenderSettings.fogStartDistance = _defaultFogStartDistance;
            RenderSettings.fogMode = _defaultFogMode;

            if (SceneController.instance != null)
            {
                SceneController.instance.UnderwaterPanel.SetUnderwaterEffect(false);
            }
        }
    }

    private void UpdateSwimmingRotation(Vector3 velocity)
    {
        Vector3 euler = transform.rotation.eulerAngles;

        // Maps angles above 180 into the negative range so the clamp below works on -180..180. For
        // example, 350 becomes -10.
        if (euler.x > 180) euler.x = euler.x - 360;
        if (euler.y > 180) euler.y = euler.y - 360;
        if (euler.z > 180) euler.z = euler.z - 360;

        float angle = 0;

        // In first person the yaw follows the camera. In third person it turns toward the swim
        // direction only while moving.
        if (UserControlPerson.instance.isFirst)
        {
            Vector3 camEuler = new Vector3(0, UserControlPerson.instance.m_CameraController.m_cam.rotation.eulerAngles.y,
                0);
            euler.y = camEuler.y;
        }
        else if (isMovig)
        {
            float fingerAngle = MyUtils.AngleAroundAxis(transform.forward, velocity, Vector3.up);

            // Lerp(0, x, dt) equals x times dt, so the yaw changes by 3 × gap × deltaTime. A gap
            // of 90 at 0.02 s turns 5.4.
            angle = Mathf.Lerp(0, fingerAngle, Time.deltaTime);

            euler.y = euler.y + angle * 3;
        }

        euler.x = euler.x + Time.deltaTime * 50 * swimAngle;
        // The pitch is limited to ±|swimAngle|, so as swimAngle eases back to 0 the character is
        // squeezed back to level.
        euler.x = Mathf.Clamp(euler.x, -Mathf.Abs(swimAngle), Mathf.Abs(swimAngle));

        transform.rotation = Quaternion.Euler(euler);
    }

    public void Jump()
    {
        // Rejected while attacking, in battle, switching weapons or airborne. Move applies the
        // flag on its next call.
        if (isAttack || inButtle || isSwitchingWeapon || !isGrounded)
            return;

        jumping = true;
    }

    public void SetKinematic(bool value)
    {
        // Disabling the component stops Update, and so stops the extra turning.
        enabled = !value;
        m_Rigidbody.isKinematic = value;
    }

    void CheckGroundStatus()
    {
        RaycastHit hitInfo;
        // Casts down from one unit above the pivot, against every layer and ignoring triggers. The
        // length alternates between the walk and air distances.
        Ray ray = new Ray(transform.position + Vector3.up, Vector3.down);
        var groundCheck = Physics.SphereCast(ray, m_GroundCheckRadius, out hitInfo, m_groundCheckDistance, ~0,
            QueryTriggerInteraction.Ignore);

        isGroundedPrev = isGrounded;

        if (groundCheck)
        {
            isGrounded = true;
            _groundNormal = hitInfo.normal;
            // Root motion is on only while grounded, matching the grounded check in
            // OnAnimatorMove.
            if (m_Animator != null) m_Animator.applyRootMotion = true;
            m_groundCheckDistance = m_WalkGroundCheckDistance;
        }
        else
        {
            isGrounded = false;
            _groundNormal = Vector3.up;
            if (m_Animator != null) m_Animator.applyRootMotion = false;
            m_groundCheckDistance = m_AirGroundCheckDistance;
        }

        // The landing sound plays only on the change from airborne to grounded.
        if (!isGroundedPrev && isGrounded)
            PlayerMoveSound.instance.PlayIsGrounded(true);
    }

    /// <summary>
    /// Casts upward rays from 15, 12 and 11 units above the pivot. A hit from 15 means submerged. A
    /// hit from 12 but not from 15 means at the surface, e.g. pivot 0 with water at 13. No hit even
    /// from 11, while in water, means the character has left it.
    /// </summary>
    void CheckWaterStatus()
    {
        if (toNextWaterCheck < 0)
        {
            RaycastHit hitInfo;

            Ray ray = new Ray(transform.position + Vector3.up * 15, Vector3.up);

            bool submerged = Physics.Raycast(ray, out hitInfo, m_waterCheckDistance, _waterlayer);


            Ray ray2 = new Ray(transform.position + Vector3.up * 12, Vector3.up);
            var waterAbove = Physics.Raycast(ray2, out hitInfo, m_waterCheckDistance, _waterlayer);
            if (waterAbove)
            {
                // Takes the hit water object's origin height as the surface, not the hit point.
                _waterLine = hitInfo.transform.position.y;

                if (submerged)
                {
                    CapsuleCollider.gameObject.SetActive(false);
                    BoxCollider.gameObject.SetActive(true);
                    SceneController.instance.panelInteraction.UnderWaterSwimming();
                    SceneController.instance.UnderwaterPanel.Show();
                    inWater = true;
                    onWater = false;
                }
                else
                {
                    // Coming up from below: tween to 13 under the water line, switch panels and
                    // refill oxygen.
                    if (inWater)
                    {
                        transform.DOMoveY(_waterLine - 13, 1f).Play();

                        SceneController.instance.panelInteraction.OnWaterSwimming();
                        SceneController.instance.UnderwaterPanel.Hide();

                        MyPlayer.instance.AddOxygen(MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_OXYGEN));
                        PlayerSound.instance.sndSwimDown.play(0);
                    }


                    // In water the box collider replaces the capsule.
                    CapsuleCollider.gameObject.SetActive(false);
                    BoxCollider.gameObject.SetActive(true);
                    inWater = false;
                    onWater = true;
                }
            }
            else if (onWater || inWater)
            {
                // Leaving needs the lowest ray to miss too, so a surface between 11 and 12 above
                // the pivot keeps the water state. Once out, detection pauses for 1.5 s.
                if (!submerged)
                {
                    Ray ray3 = new Ray(transform.position + Vector3.up * 11, Vector3.up);
                    var waterAboveLower = Physics.Raycast(ray3, out hitInfo, m_waterCheckDistance, _waterlayer);
                    if (!waterAboveLower)
                    {
                        toNextWaterCheck = 1.5f;
                        onWater = false;
                        inWater = false;

                        _waterLine = 0;

                        SceneController.instance.panelInteraction.OnGroundEnter();
                        CapsuleCollider.gameObject.SetActive(true);
                        BoxCollider.gameObject.SetActive(false);

                        var waterTrailEmission = WaterTrail.emission;
                        waterTrailEmission.rate = 0;
                        WaterSplash.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // Between checks only the countdown runs.
            toNextWaterCheck -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Uses its own ray from 14 units up and sets inWater from it. It refills oxygen whenever no
    /// water is above.
    /// </summary>
    public bool CheckUnderwater()
    {
        int layerMask = LayerMask.GetMask("Water");
        RaycastHit hitInfo;

        Ray ray = new Ray(transform.position + Vector3.up * 14, Vector3.up);

        bool underwater = Physics.Raycast(ray, out hitInfo, m_waterCheckDistance, layerMask);
        Debug.DrawRay(transform.position + Vector3.up * 14, Vector3.up * m_waterCheckDistance, Color.red);

        if (underwater)
        {
            inWater = true;
            return true;
        }
        else
        {
            MyPlayer.instance.AddOxygen(MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_OXYGEN));
            inWater = false;
            return false;
        }
    }


    private void ApplyExtraTurnRotation()
    {
        // Forward 0 gives the stationary speed of 180, forward 1 gives 360, and a walking 0.5
        // gives 270.
        float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);

        if (isStrafing)
        {
            Vector3 camEuler = new Vector3(0, m_Cam.transform.rotation.eulerAngles.y, 0);
            // Strafing snaps the body's yaw to the camera's yaw instead of turning it gradually.
            m_Rigidbody.MoveRotation(Quaternion.Euler(camEuler));
        }
        else
        {
            // Example: a turn of 1.571 at speed 360 over 0.02 s rotates about 11.3.
            transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);
        }
    }

    public void UpdateAnimator(float moveMagnitude)
    {
        if (m_Animator == null) return;

        // The 0.1 s damping smooths Forward and Turn between calls.
        m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        m_Animator.SetBool("OnGround", isGrounded);
        m_Animator.SetBool("OnWater", onWater);
        m_Animator.SetBool("InWater", inWater);

        if (!isGrounded)
        {
            // Airborne, Jump receives the vertical velocity, so rising and falling give opposite
            // signs.
            m_Animator.SetFloat("Jump", m_Rigidbody.velocity.y, 0.25f * 0.5f, Time.deltaTime);
        }
        else
        {
            float runCycle =
                Mathf.Repeat(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);
            float jumpLeg = (runCycle < k_Half ? 1 : -1) * m_ForwardAmount;
            m_Animator.SetFloat("JumpLeg", jumpLeg);
        }

        // Saved before isMovig changes, so Move compares this call with the previous one.
        isMovigPrev = isMovig;


        isMovig = moveMagnitude > 0;
        PlayerMoveSound.instance.SetIsMove(isMovig);

        if (!isAttack)
        {
            // Attack animations keep their own speed. Otherwise moving uses m_AnimSpeedMultiplier
            // and standing uses 1.
            m_Animator.speed = (isMovig) ? m_AnimSpeedMultiplier : 1;
        }
    }

    void HandleMovement(bool jump)
    {
        if (isGrounded)
        {
            if (jump)
            {
                isGrounded = false;
                m_Animator.applyRootMotion = false;

                // Up plus half the forward and half the turn amount, scaled by the jump power.
                // Forward 1, turn 0 and power 12 give a local velocity of (0,12,6).
                Vector3 direction = (transform.forward * (m_ForwardAmount / 2)) +
                            (transform.up) +
                            (transform.right * (m_TurnAmount / 2));
                m_Rigidbody.velocity = direction * m_JumpPower;

                m_groundCheckDistance = m_AirGroundCheckDistance;
                // The take-off sound plays only if the previous ground check was also grounded.
                if (isGroundedPrev)
                    PlayerMoveSound.instance.PlayIsGrounded(false);
            }
            else if (m_Rigidbody.velocity.magnitude > 5)
            {
                // Grounded, extra gravity applies only above speed 5.
                RigidbodyAddGravity();
            }
        }
        else
        {
            RigidbodyAddGravity();
            m_groundCheckDistance = m_AirGroundCheckDistance;
        }
    }

    /// <summary>
    /// Strafing reads input relative to the character. Otherwise it uses the camera axes, whose
    /// pitch Move removes when it projects onto the ground.
    /// </summary>
    Vector3 GetDesiredMove(Vector2 InputAxis)
    {
        if (isStrafing)
        {
            return transform.forward * InputAxis.y + transform.right * InputAxis.x;
        }

        return m_Cam.forward * InputAxis.y + m_Cam.right * InputAxis.x;
    }

    float GetTurnAmount(Vector3 desiredMove)
    {
        if (isStrafing)
        {
            return desiredMove.x;
        }


        // Signed angle in radians from the character's forward to the desired direction. Straight
        // behind gives ±π.
        return Mathf.Atan2(desiredMove.x, desiredMove.z);
    }

    void RigidbodyAddGravity()
    {
        // One gravity is subtracted because the Rigidbody already applies it. Multiplier 10 adds 9
        // gravities, and multiplier 0 cancels gravity.
        Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
        m_Rigidbody.AddForce(extraGravityForce);
    }


    public void SetStateSpeed(float value)
    {
        m_Animator.SetFloat("stateSpeed", value);
    }

    public void AttackButtonClick()
    {
        // Ignored while airborne on land.
        if (!isGrounded && !inWater && !onWater)
            return;

        // In water, weapons return at once without animation. UniRx timers clear the water flags
        // after 0.5 s and _weaponDisabled after 1 s.
        if (inWater || onWater)
        {
            EquipmentController.ReEquipWeaponsNoAnimation();
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                _weaponDisabled = false;
            }
            );

            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                inWater = false;
                onWater = false;
            });
        }

        PlayerSound.PlayerAttack();
        m_Animator.SetBool("Attack", true);
        // With integer arguments Random.Range excludes the maximum, so AttackType is 0 or 1.
        m_Animator.SetFloat("AttackType", Random.Range(0, 2));
    }

    public void AttackDistanceButtonClick()
    {
        if (!isGrounded && !inWater && !onWater)
            return;

        m_Animator.SetBool("AttackDistance", true);
    }

    public void SetInAttackAnim(bool value, float delay = 0)
    {
        inButtle = value;

        m_Animator.SetFloat("InBattle", (value) ? 1 : 0);
        
        // Turning battle on restarts a timer that turns it off after delay, so repeated calls
        // extend it.
        if (value)
        {
            CancelInvoke("SetInAttackAnimFalse");
            Invoke("SetInAttackAnimFalse", delay);
        }
    }

    private void SetInAttackAnimFalse()
    {
        SetInAttackAnim(false);
    }

    public void SetAttackAnimFalse()
    {
        m_Animator.SetBool("Attack", false);
    }

    public void SetAttackDistanceFalse()
    {
        m_Animator.SetBool("AttackDistance", false);
    }

    public void SetCraft(bool value)
    {
        m_Animator.SetBool("Craft", value);
    }

    public void ActionButtonClick()
    {
        if (!isGrounded && !inWater && !onWater)
            return;

        m_Animator.SetBool("Action", true);
    }

    public void ActionButtonClickFalse()
    {
        m_Animator.SetBool("Action", false);
    }

    public void SetDeathAnim(float value)
    {
        m_Animator.SetFloat("Death", value);

        // Death clears both water flags and hides the underwater panel.
        inWater = false;
        onWater = false;

        SceneController.instance.UnderwaterPanel.Hide();
    }

    public void SwitchWeaponType()
    {
        // The right arm is checked first, then both arms, by name substring. Example: a right-arm
        // name containing "Axe" gives 2. An empty slot or an unmatched name gives 0.
        float weaponType = 0;
        var itemR = MyPlayer.instance.items.GetItemInSlot(EquipedSlot.RightArm);
        if (itemR == null)
        {
            var itemB = MyPlayer.instance.items.GetItemInSlot(EquipedSlot.BothArm);
            if (itemB == null)
            {
                weaponType = 0;
            }
            else
            {
                if (itemB.itemInfo.itemName.Contains("Pike")) weaponType = 5;
                else if (itemB.itemInfo.itemName.Contains("Bow")) weaponType = 1;
            }
        }
        else
        {
            if (itemR.itemInfo.itemName.Contains("Axe")) weaponType = 2;
            else if (itemR.itemInfo.itemName.Contains("Kirk")) weaponType = 3;
            else if (itemR.itemInfo.itemName.Contains("Sword") ||
                     itemR.itemInfo.itemName.Contains("Hammer")) weaponType = 4;
        }

        m_Animator.SetFloat("WeaponType", weaponType);
    }

    public void SwitchMovementType()
    {
        // A both-arm item counts as the right arm. Results: both arms 1.5, right only 1, left only
        // 2, neither 0.
        var rightArm = MyPlayer.instance.items.GetItemInSlotEqiped(EquipedSlot.RightArm) ||
                       MyPlayer.instance.items.GetItemInSlotEqiped(EquipedSlot.BothArm);
        var leftArm = MyPlayer.instance.items.GetItemInSlotEqiped(EquipedSlot.LeftArm);

        float movementType = 0;

        if (rightArm && leftArm)
            movementType = 1.5f;
        else if (rightArm && !leftArm)
            movementType = 1;
        else if (!rightArm && leftArm)
            movementType = 2;
        else
            movementType = 0;

        m_Animator.SetFloat("MovementType", movementType);
    }

    /// <summary>
    /// TakeSlot ranges from 0 to 4. Take is 0 for null, 1 if equipped and 2 if not.
    /// </summary>
    public void Take(PlayerItemsTemplate item)
    {
        float takeSlot = GetTakeSlot(item);
        float takeType = GetTakeStatus(item);

        m_Animator.SetFloat("Take", takeType);
        m_Animator.SetFloat("TakeSlot", takeSlot);
    }

    public void SetRiding(bool value)
    {
        m_Animator.SetBool("IsRiding", value);
    }

    public void SetAnimator(bool value)
    {
        // No-op when the mode is unchanged. Only the nine listed parameters carry over. Forward,
        // Turn and the water flags are rewritten on the next UpdateAnimator call.
        if (isStrafing == value)
            return;

        isStrafing = value;

        if (isStrafing)
        {
            modelFirst.gameObject.SetActive(true);

            m_AnimatorFirst.SetFloat("MovementType", m_AnimatorThird.GetFloat("MovementType"));
            m_AnimatorFirst.SetFloat("WeaponType", m_AnimatorThird.GetFloat("WeaponType"));
            m_AnimatorFirst.SetFloat("InBattle", m_AnimatorThird.GetFloat("InBattle"));
            m_AnimatorFirst.SetBool("Action", m_AnimatorThird.GetBool("Action"));
            m_AnimatorFirst.SetBool("Craft", m_AnimatorThird.GetBool("Craft"));
            m_AnimatorFirst.SetFloat("Take", m_AnimatorThird.GetFloat("Take"));
            m_AnimatorFirst.SetFloat("TakeSlot", m_AnimatorThird.GetFloat("TakeSlot"));
            m_AnimatorFirst.SetBool("Attack", m_AnimatorThird.GetBool("Attack"));
            m_AnimatorFirst.SetBool("IsRiding", m_AnimatorThird.GetBool("IsRiding"));

            modelThird.gameObject.SetActive(false);
        }
        else
        {
            modelThird.gameObject.SetActive(true);

            m_AnimatorThird.SetFloat("MovementType", m_AnimatorFirst.GetFloat("MovementType"));
            m_AnimatorThird.SetFloat("WeaponType", m_AnimatorFirst.GetFloat("WeaponType"));
            m_AnimatorThird.SetFloat("InBattle", m_AnimatorFirst.GetFloat("InBattle"));
            m_AnimatorThird.SetBool("Action", m_AnimatorFirst.GetBool("Action"));
            m_AnimatorThird.SetBool("Craft", m_AnimatorFirst.GetBool("Craft"));
            m_AnimatorThird.SetFloat("Take", m_AnimatorFirst.GetFloat("Take"));
            m_AnimatorThird.SetFloat("TakeSlot", m_AnimatorFirst.GetFloat("TakeSlot"));
            m_AnimatorThird.SetBool("Attack", m_AnimatorFirst.GetBool("Attack"));
            m_AnimatorThird.SetBool("IsRiding", m_AnimatorFirst.GetBool("IsRiding"));

            modelFirst.gameObject.SetActive(false);
        }
    }

    public static float GetTakeSlot(PlayerItemsTemplate item)
    {
        // Null gives 0. A both-arm item gives 0 unless its name contains "Pike" or "Bow", and any
        // slot not listed gives 0.
        var slot = 0f;
        if (item != null)
        {
            switch (item.itemInfo.slot)
            {
                case EquipedSlot.RightArm:
                    slot = 1;
                    break;
                case EquipedSlot.LeftArm:
                    slot = 2;
                    break;
                case EquipedSlot.BothArm:
                    if (item.itemInfo.itemName.Contains("Pike")) slot = 3;
                    else if (item.itemInfo.itemName.Contains("Bow")) slot = 4;
                    break;
            }
        }

        return slot;
    }

    public static float GetTakeStatus(PlayerItemsTemplate item)
    {
        if (item == null) return 0;
        return !item.isEquipped ? 2 : 1;
    }

    public void RemoveAllWaterEffect()
    {
        // _waterEffect is cleared first. If Bubbles is missing, the method returns without
        // swapping colliders or clearing the flags.
        if (!_waterEffect)
            return;
        _waterEffect = false;

        if (Bubbles == null)
            return;

        Bubbles.gameObject.SetActive(false);
        WaterSplash.gameObject.SetActive(false);
        WaterTrail.gameObject.SetActive(false);

        CapsuleCollider.gameObject.SetActive(true);
        BoxCollider.gameObject.SetActive(false);

        inWater = false;
        onWater = false;
    }

    public void OnWaterEnter()
    {
        // Sets only inWater and leaves onWater unchanged.
        if (inWater) return;
        inWater = true;
        Debug.Log("InWater = " + inWater);
    }

    public void OnWaterExit()
    {
        inWater = false;
        Debug.Log("InWater = " + inWater);
    }
}
