// The player's part of the island scene: the character's camera pivots and colliders, the
// loot-box spawner, the HUD panels' start states and the camera rig.
using Survival.Interface.Game.Offer;
using UnityEngine;

public static partial class SceneBuilder
{
    static partial void WirePlayer()
    {
        var player = Root<UserControlPerson>();
        player.gameObject.tag = "Player";
        player.gameObject.layer = LayerMask.NameToLayer("Player");
        Root<SceneIsland>().player = player.transform;

        // The pivots above the body: the pivot floats 13 below the water line, so the camera
        // looks from above the surface while the player floats and from below it after a dive.
        var character = Root<ThirdPersonCharacter>();
        character.CameraPaviotFirst.localPosition = new Vector3(0, 14, 0);
        character.CameraPaviotThird.localPosition = new Vector3(0, 15, -6);
        player.m_CameraController.m_cam = Root<Camera>().transform;
        character.BoxCollider.gameObject.SetActive(false);

        // Loot boxes: DropItems makes one from this prefab on each EventDropItem.
        var box = Engine.MakePrefab(new GameObject("DropBox"));
        box.tag = "DropboxController";
        box.AddComponent<DropboxController>();
        box.AddComponent<BoxCollider>().isTrigger = true;
        var drop = Root<TameManager>().gameObject.AddComponent<DropItems>();
        drop.Player = player.transform;
        drop.Box = box;

        var scene = Root<SceneController>();
        scene.panelDie.gameObject.SetActive(false);
        scene.panelAfterResurrect.gameObject.SetActive(false);
        scene.UnderwaterPanel.gameObject.SetActive(false);
        Root<SlidersController>().panelAddStat.SetActive(false);
        Root<RewardPanel>().panel.SetActive(false);
    }
}
