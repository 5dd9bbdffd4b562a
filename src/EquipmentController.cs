using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the models of the equipped arm items in the player's hands and sets the matching
/// weapon and movement poses; re-done whenever an item is equipped or unequipped.
/// </summary>
public class EquipmentController : MonoBehaviour
{
    private const string PREFAB_PATH = "prefab/Weapon/";

    public ThirdPersonCharacter character;
    public Transform rightHand;
    public Transform leftHand;

    private readonly List<GameObject> shown = new List<GameObject>();

    private void Awake()
    {
        if (character == null)
            character = GetComponentInParent<ThirdPersonCharacter>();
    }

    private void OnEnable()
    {
        Events.instance.AddListener<EventItemEqip>(ItemEqipListener);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<EventItemEqip>(ItemEqipListener);
    }

    private void ItemEqipListener(EventItemEqip arg)
    {
        ReEquipWeapons();
    }

    /// <summary>
    /// Re-equips and plays the take animation of the main-arm item.
    /// </summary>
    public void ReEquipWeapons()
    {
        ReEquipWeaponsNoAnimation();
        character.Take(MyPlayer.instance.items.GetItemInMainArm());
    }

    public void ReEquipWeaponsNoAnimation()
    {
        ClearWeapons();
        ShowItem(EquipedSlot.RightArm, rightHand);
        ShowItem(EquipedSlot.BothArm, rightHand);
        ShowItem(EquipedSlot.LeftArm, leftHand);
        character.SwitchWeaponType();
        character.SwitchMovementType();
    }

    /// <summary>
    /// Hides the hand models; the items stay equipped.
    /// </summary>
    public void ClearWeapons()
    {
        foreach (GameObject o in shown)
        {
            if (o != null)
                Destroy(o);
        }
        shown.Clear();
    }

    private void ShowItem(EquipedSlot slot, Transform hand)
    {
        PlayerItemsTemplate item = MyPlayer.instance.items.GetItemInSlot(slot);
        if (item == null || hand == null)
            return;

        GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH + item.itemInfo.itemName);
        GameObject model = prefab != null ? Instantiate(prefab, hand) : new GameObject(item.itemInfo.itemName);
        model.transform.SetParent(hand, false);
        shown.Add(model);
    }
}
