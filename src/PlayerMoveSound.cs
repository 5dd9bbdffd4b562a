using UnityEngine;

/// <summary>
/// Looping step and swim sounds of the player, and the jump and landing sounds. The loop that
/// plays follows the state: swimming under water, swimming on the surface, running or walking.
/// </summary>
public class PlayerMoveSound : MonoBehaviour
{
    public static PlayerMoveSound instance;

    public MySound sndWalk;
    public MySound sndRun;
    public MySound sndSwimIn;
    public MySound sndSwimOn;
    public MySound sndJump;
    public MySound sndLand;

    private bool isMove;
    private bool isRun;
    private bool inWaterSwim;
    private bool onWaterSwim;
    private MySound current;

    private void Awake()
    {
        instance = this;
    }

    public void SetIsMove(bool value)
    {
        isMove = value;
        UpdateLoop();
    }

    /// <summary>
    /// true: run pace, false: walk pace.
    /// </summary>
    public void SetIsWalk(bool value)
    {
        isRun = value;
        UpdateLoop();
    }

    public void SetInWaterSwim(bool value)
    {
        inWaterSwim = value;
        UpdateLoop();
    }

    public void SetOnWaterSwim(bool value)
    {
        onWaterSwim = value;
        UpdateLoop();
    }

    /// <summary>
    /// true: landing, false: leaving the ground.
    /// </summary>
    public void PlayIsGrounded(bool value)
    {
        MySound sound = value ? sndLand : sndJump;
        if (sound != null)
            sound.play(0);
    }

    private void UpdateLoop()
    {
        MySound next = null;
        if (inWaterSwim)
            next = sndSwimIn;
        else if (onWaterSwim)
            next = sndSwimOn;
        else if (isMove)
            next = isRun ? sndRun : sndWalk;

        if (next == current)
            return;

        if (current != null)
            current.stop();
        current = next;
        if (current != null)
            current.play(0);
    }
}
