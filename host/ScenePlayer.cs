// The player's part of the island scene: the character's camera pivots and colliders, the
// auto target's trigger, the loot-box spawner, the HUD's buttons, objective marker, floating
// joystick and Play Games buttons, the panels' start states and the camera rig.
using Survival.Interface.Game.Offer;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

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
        var autoTarget = Child(player.transform, "AutoTarget");
        var reach = autoTarget.AddComponent<BoxCollider>();
        reach.size = new Vector3(80, 20, 80);
        reach.isTrigger = true;
        autoTarget.AddComponent<PlayerAutoTarget>();

        // Loot boxes: DropItems makes one from this prefab on each EventDropItem.
        var box = Engine.MakePrefab(new GameObject("DropBox"));
        box.tag = "DropboxController";
        box.AddComponent<DropboxController>();
        box.AddComponent<BoxCollider>().isTrigger = true;
        var drop = Root<TameManager>().gameObject.AddComponent<DropItems>();
        drop.Player = player.transform;
        drop.Box = box;

        // The HUD's buttons; attack, run and jump hide in build mode.
        var joystick = Root<JoystickController>();
        var hud = joystick.transform;
        joystick.BtnMove = new[] { Button(hud, "BtnAttack", joystick.AttackButtonClick), Button(hud, "BtnRun", joystick.SpeedButtonSwith), Button(hud, "BtnJump", joystick.JumpButtonClick) };
        Button(hud, "BtnAction", joystick.SwithActionBtn);
        Button(hud, "BtnCamera", joystick.SwitchAnimator);
        Button(hud, "BtnRoulette", joystick.OpenRouletteEgg);
        Button(hud, "BtnNews", joystick.ShowNewsPanel);
        Button(hud, "BtnAdmin", joystick.ShowPanelAdmin);

        var marker = Child(hud, "TargetUI");
        marker.AddComponent<RectTransform>();
        var target = marker.AddComponent<TargetUI>();
        Wire(target, marker.transform, 1);
        target.mainCanvas.sizeDelta = new Vector2(1920, 1080);
        target.AxeTargetPrefab.AddComponent<SpriteRenderer>();

        var touch = Child(hud, "PanelJoystick").AddComponent<PanelJoystick>();
        touch.basejoystick = Child(touch.transform, "Base").transform;
        touch.joystick = Child(touch.basejoystick, "Stick").AddComponent<Joystick>();

        var gpgs = Child(hud, "GPGS").AddComponent<GPGSLogin>();
        Button(gpgs.transform, "BtnLeaderboard", gpgs.BtnShowLeaderboardUI).AddComponent<GPGSBtn>();
        Button(gpgs.transform, "BtnAchievements", gpgs.BtnShowAchivmentUI).AddComponent<GPGSBtn>();

        var scene = Root<SceneController>();
        var save = Root<SaveManager>();
        Button(scene.panelDie.transform, "BtnResurrect", save.BtnResurrectClick);
        Button(scene.panelDie.transform, "BtnMoveToBed", save.BtnMoveToBedClick);
        scene.panelDie.gameObject.SetActive(false);
        scene.panelAfterResurrect.gameObject.SetActive(false);
        scene.UnderwaterPanel.gameObject.SetActive(false);
        Root<SlidersController>().panelAddStat.SetActive(false);
        Root<RewardPanel>().panel.SetActive(false);
    }
}
