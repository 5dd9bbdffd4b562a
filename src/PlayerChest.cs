/*
 * Animates a chest open and closed and reports the opening one second later through WorldEvents,
 * using the chest's BuildBlock id. Open subscribes to EventLootClose, so closing the loot window
 * calls Close, which plays the close animation and unsubscribes.
 */
using Survival.Building;
using UnityEngine;

public class PlayerChest : MonoBehaviour
{
    private Animator _anim;
    private BuildBlock _buildBlock;

    /// <summary>
    /// The component is looked up on first use and then cached.
    /// </summary>
    private Animator anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = GetComponent<Animator>();
            }
            return _anim;
        }
    }

    private BuildBlock buildBlock
    {
        get
        {
            if (_buildBlock == null)
            {
                _buildBlock = GetComponent<BuildBlock>();
            }
            return _buildBlock;
        }
    }

    public void Open()
    {
        Invoke(nameof(InvokeOpen),1f);
        anim.Play("Open");
        Events.instance.AddListener<EventLootClose>(ListenerLootClose);
    }

    private void InvokeOpen()
    {
        WorldEvents.PlayerChestOpen(buildBlock.uniqueId);
    }

    public void Close()
    {
        anim.Play("Close");
        Events.instance.RemoveListener<EventLootClose>(ListenerLootClose);
    }

    private void ListenerLootClose(EventLootClose arg)
    {
        Close();
    }
}
