using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Reads the on-screen controls each fixed step and drives the ThirdPersonCharacter; also the
/// player's jump, run and first/third-person switches and teleports.
/// </summary>
public class UserControlPerson : MonoBehaviour
{
    public static UserControlPerson instance;

    public ThirdPersonCharacter m_Character;
    public CameraController m_CameraController;

    /// <summary>
    /// First-person view (the strafing model) instead of third-person.
    /// </summary>
    public bool isFirst;

    public bool isRunning { get; set; }

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public Quaternion rotation
    {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    private void Awake()
    {
        instance = this;
        if (m_Character == null)
            m_Character = GetComponent<ThirdPersonCharacter>();
    }

    private void Start()
    {
        SetAnimator(isFirst);
    }

    private void Update()
    {
        if (CrossPlatformInputManager.GetButtonDown("Jump"))
            JumpClick();
    }

    /// <summary>
    /// Dead or in a menu, the character gets no input but still falls, swims and lands.
    /// </summary>
    private void FixedUpdate()
    {
        Vector2 axis = Vector2.zero;
        if (!MyPlayer.instance.isDead && !MyPlayer.instance.inMenu)
            axis = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));

        m_Character.Move(axis, isRunning);
    }

    public void JumpClick()
    {
        if (!MyPlayer.instance.isDead)
            m_Character.Jump();
    }

    public void RunClick()
    {
        isRunning = !isRunning;
        PlayerMoveSound.instance.SetIsWalk(isRunning);
        // JoystickController stops the run again when the player has no food.
        WorldEvents.UpdateSpeedBtn();
    }

    public void SwitchAnimator()
    {
        SetAnimator(!isFirst);
    }

    public void SetAnimator(bool value)
    {
        isFirst = value;
        m_Character.SetAnimator(value);
        if (m_CameraController != null)
            m_CameraController.SetTarget(value ? m_Character.CameraPaviotFirst : m_Character.CameraPaviotThird);
    }

    /// <summary>
    /// Teleport: places the player and stops any motion left from before.
    /// </summary>
    public void SetPosition(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
            body.velocity = Vector3.zero;
    }
}
