// The building part of the island scene: the piece prefabs at SpawnBuildingController's paths (a box
// collider, the "ColorMesh" tint overlay as first child, wall beams, door/window parts, fire), and
// the chest's PlayerChest, and the build panel shown in build mode with its category toggles and its
// slot template, whose button picks the slot's piece.
using System.Collections.Generic;
using Survival.Building;
using Survival.Interface.Game.Building;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// Registers the building piece prefabs, then wires the build panel's type toggles and slot
    /// template, and finally adds the panel to the joystick's build objects.
    /// </summary>
    static partial void WireBuilding()
    {
        // Every box except the floor's has its centre at half its height, so it stands on its
        // pivot. The floor's box is centred on the pivot.
        Piece<BuildBlockType0>(0, new Vector3(4, 0.5f, 4), 0, "WoodFloor", "StoneFloor");
        foreach (var wall in Piece<BuildBlockType1>(1, new Vector3(0.2f, 3, 4), 1.5f, "WoodWall", "WoodWallDoor", "WoodWallWindow", "StoneWall"))
        {
            // The beams sit at z = ±2, the two ends of the 4-long wall.
            wall.LeftBeam = Child(wall.transform, "LeftBeam").AddComponent<WallBeam>();
            wall.LeftBeam.transform.localPosition = new Vector3(0, 0, -2);
            wall.RightBeam = Child(wall.transform, "RightBeam").AddComponent<WallBeam>();
            wall.RightBeam.transform.localPosition = new Vector3(0, 0, 2);
        }
        foreach (var door in Piece<BuildBlockType2>(2, new Vector3(0.2f, 2.5f, 1.2f), 1.25f, "WoodDoor", "WoodWindow"))
            door.disableObject = new[] { Child(door.transform, "Frame") };
        Piece<BuildBlockType3>(3, new Vector3(4, 1.5f, 4), 0.75f, "WoodStairs");
        Piece<BuildBlockType4>(4, new Vector3(4, 1, 4), 0.5f, "WoodRoof");
        // Only the first piece, InteriorChest, gets PlayerChest and Animator; Bed gets neither.
        var chest = Piece<BuildBlockType6>(6, new Vector3(1.2f, 1, 0.8f), 0.5f, "InteriorChest", "Bed")[0].gameObject;
        chest.AddComponent<PlayerChest>();
        chest.AddComponent<Animator>();
        Piece<BuildBlockType7>(7, new Vector3(0.3f, 0.6f, 0.3f), 0.3f, "WallInteriorTorch");
        Piece<BuildBlockType8>(8, new Vector3(0.5f, 0.5f, 0.5f), 0.25f, "SmallInteriorPot");
        // Firecamp shares type 8 with the pot but also carries a FireObject whose flames are a
        // child object.
        foreach (var fire in Piece<BuildBlockType8>(8, new Vector3(1.5f, 0.6f, 1.5f), 0.3f, "Firecamp"))
            fire.gameObject.AddComponent<FireObject>().fireObjects = new[] { Child(fire.transform, "Flames") };

        var panel = Root<PanelBuilding>();
        var toggles = new List<Toggle>();
        foreach (var type in new[] { WeaponType.BuildingsWood, WeaponType.BuildingsStone, WeaponType.BuildingsInterior, WeaponType.BuildingsOther })
        {
            var toggle = Child(panel.transform, type.ToString()).AddComponent<Toggle>();
            // Only the first toggle, BuildingsWood, starts on.
            toggle.isOn = toggles.Count == 0;
            // Turning any toggle on makes the panel reselect its type; turning one off does
            // nothing.
            toggle.onValueChanged.AddListener(on => { if (on) panel.SetSelectType(); });
            toggles.Add(toggle);
        }
        panel.toggleGroup = toggles.ToArray();

        var slot = RowPrefab<PanelBuildingSlotTemplate>("SlotTemplate", s =>
        {
            s.panelBuilding = panel;
            s.imgIcon = Child(s.transform, "Icon").AddComponent<Image>();
            s.txtCount = Child(s.transform, "Count").AddComponent<Text>();
            s.btn = s.gameObject.AddComponent<Button>();
            // The slot's button calls its own BtnClick, which picks the slot's piece.
            s.btn.onClick.AddListener(s.BtnClick);
            s.toggle = s.gameObject.AddComponent<Toggle>();
        });
        panel.panelTemplateRectTransform = (RectTransform)slot.transform;
        panel.panelTemplateRectTransform.sizeDelta = new Vector2(40, 40);

        var joystick = Root<JoystickController>();
        // The existing BtnBuild entries are kept and the panel is appended at the end.
        var build = new List<GameObject>(joystick.BtnBuild) { panel.gameObject };
        joystick.BtnBuild = build.ToArray();
    }

    /// <summary>Registers one prefab per item name: the piece's type, its box (standing on its pivot).</summary>
    private static List<T> Piece<T>(byte type, Vector3 size, float centerY, params string[] names) where T : BuildBlock
    {
        var list = new List<T>();
        foreach (var name in names)
        {
            // Each piece is a prefab registered at SpawnBuildingController's path plus the item
            // name.
            var go = Prefab(SpawnBuildingController.PREFAB_PATH + name);
            go.tag = "House";
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, centerY, 0);
            var tint = Child(go.transform, "ColorMesh");
            tint.AddComponent<MeshRenderer>();
            tint.SetActive(false);
            // The block component is added after the ColorMesh child, and its buildType is set
            // from the given type.
            var block = go.AddComponent<T>();
            block.buildType = type;
            list.Add(block);
        }
        return list;
    }
}
