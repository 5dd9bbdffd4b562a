using Survival.Building;
using Survival.Incendent;
using UnityEngine;

/// <summary>
/// Build mode controller. SetBuildType creates a ghost of the chosen building item that follows
/// the aim (the camera's forward ray); BuildObject places it, taking one item from the inventory.
/// With no ghost, SelectObject picks the aimed built piece, and picking it again removes it.
/// </summary>
public class BuildScript : MonoBehaviour
{
    public float aimDistance = 25f;

    private BuildBlock block;
    private string itemName = string.Empty;
    private BuildBlock selected;

    private SpawnBuildingController spawn
    {
        get { return SceneIsland.instance.spawnBuildingController; }
    }

    /// <summary>
    /// Back to plain build mode: the unplaced ghost is dropped and the selection cleared.
    /// </summary>
    public void SetBuildTypeMove()
    {
        DropGhost();
        itemName = string.Empty;
        Deselect();
    }

    public void SetBuildType(string itemName)
    {
        DropGhost();
        Deselect();
        this.itemName = itemName;

        ItemTemplate template = ParseObjects.instance.items.GetTemplate(itemName);
        if (template == null || MyPlayer.instance.items.GetItemCountByTemplateId(itemName) <= 0)
            return;
        GameObject prefab = SpawnBuildingController.GetPrefab(itemName);
        if (prefab == null)
        {
            Debug.Log("Can't load building " + itemName);
            return;
        }

        block = Instantiate(prefab).GetComponent<BuildBlock>();
        block.MyInit(block.buildType, itemName, spawn.NewUniqueId());
        block.typeId = template.itemId;
        FollowAim();
    }

    public void BuildObject()
    {
        PlayerItemsTemplate item = MyPlayer.instance.items.GetItemWithName(itemName);
        if (block == null || item == null)
        {
            SetBuildTypeMove();
            return;
        }
        FollowAim();
        block.ChecksCanBuild();
        block.BuildObject();
        if (!block.canBuild)
        {
            block = null;
            WorldEvents.SystemMsg(Localization.GetText("#CannotDoItHere"));
            SetBuildType(itemName);
            return;
        }

        block.Select(false);
        spawn.Add(block);
        Vector3 position = block.GetRealPosition();
        block = null;

        if (item.itemCount > 1)
            MyPlayer.instance.items.UpdateItemCount(item, item.itemCount - 1);
        else
            MyPlayer.instance.items.DeleteItem(item);

        AtomicActionChecker.AddAction(new AtomicImplement
        {
            Time = MyNetworkTime.Instance.GetTimeUTC(),
            Position = new Coordinate { X = position.x, Z = position.z },
            What = new ActionEntityWhatItem { Amount = 1f, Name = itemName }
        });
        GPGSLogin.Builds++;
        GPGSLogin.UpdateAchivmentBuilder(position);

        SetBuildType(itemName);
    }

    /// <summary>
    /// The first pick tints the aimed piece; a second pick of the same piece removes it.
    /// </summary>
    public void SelectObject()
    {
        if (block != null)
            return;
        RaycastHit hit;
        BuildBlock aimed = Aim(out hit) ? hit.collider.GetComponentInParent<BuildBlock>() : null;
        if (aimed != selected)
            Deselect();
        if (aimed == null)
            return;
        selected = aimed;
        selected.Select(true);
    }

    private void Update()
    {
        if (block != null)
            FollowAim();
    }

    private void FollowAim()
    {
        RaycastHit hit;
        if (!Aim(out hit))
        {
            block.isInvalidPos = true;
            return;
        }
        block.isInvalidPos = false;
        block.SetClickObj(hit.collider.GetComponentInParent<BuildBlock>());
        block.transform.position = block.GetCellPos(hit.point);
    }

    /// <summary>
    /// Nearest solid hit of the aim ray that is neither the player nor the ghost itself.
    /// </summary>
    private bool Aim(out RaycastHit nearest)
    {
        nearest = default(RaycastHit);
        Camera aim = Camera.main;
        bool found = false;
        if (aim == null)
            return false;
        int mask = ~(1 << LayerMask.NameToLayer("Player"));
        foreach (var hit in Physics.RaycastAll(new Ray(aim.transform.position, aim.transform.forward), aimDistance, mask, QueryTriggerInteraction.Ignore))
        {
            if (block != null && hit.collider.transform.IsChildOf(block.transform))
                continue;
            if (!found || hit.distance < nearest.distance)
            {
                nearest = hit;
                found = true;
            }
        }
        return found;
    }

    private void DropGhost()
    {
        if (block != null)
            Destroy(block.gameObject);
        block = null;
    }

    private void Deselect()
    {
        if (selected != null)
            selected.Select(false);
        selected = null;
    }
}
