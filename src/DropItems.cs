/*
 * While enabled, it listens on the Events bus for two events. A player drop with an item list
 * becomes a point ahead of and above Player, which is handed with the items to
 * MyPlayer.instance.dropBox. A box drop spawns the Box prefab at the box's position, passes the
 * box id to its DropboxController and snaps it to terrain unless the character is in or on water.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropItems : MonoBehaviour
{
    public Transform Player;
    public GameObject Box;

    void OnEnable()
    {
        Events.instance.AddListener<EventPlayerDropItem>(OverloadEventListener);
        Events.instance.AddListener<EventDropItem>(DropItemEventListener);
    }
    void OnDisable()
    {
        Events.instance.RemoveListener<EventPlayerDropItem>(OverloadEventListener);
        Events.instance.RemoveListener<EventDropItem>(DropItemEventListener);
    }
    void OverloadEventListener(EventPlayerDropItem args)
    {
        DropOverload(args.items);
    }
    void DropItemEventListener(EventDropItem args)
    {
        SetBox(args.box);
    }
    void DropOverload(List<SavePlayerItems> items)
    {
        if (items == null)
            return;

        // Example: Player at (0,0,0) facing +z with up +y gives (0,5,5).
        Vector3 pos = Player.position + Player.forward * 5 + Player.up * 5;
        MyPlayer.instance.dropBox.PlayerDropItem(items, pos);
    }
    void SetBox(DropBox box)
    {
        GameObject boxObject = GameObject.Instantiate(Box, box.position, Box.transform.rotation);

        DropboxController controller = boxObject.GetComponent<DropboxController>();

        controller.Set(box.id);

        if (!UserControlPerson.instance.m_Character.inWater && !UserControlPerson.instance.m_Character.onWater)
        {
            WelneTo.Helper.SetOnTerrain.Set(boxObject.transform, 10f, true);
        }
        
    }
}
