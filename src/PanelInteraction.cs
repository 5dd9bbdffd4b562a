using UnityEngine;

/// <summary>
/// Interaction buttons of the HUD; which set shows follows where the player is: on the ground, on
/// the water surface or under water.
/// </summary>
public class PanelInteraction : MonoBehaviour
{
    public GameObject[] groundButtons = new GameObject[0];
    public GameObject[] waterButtons = new GameObject[0];
    public GameObject[] underwaterButtons = new GameObject[0];

    public enum Place
    {
        Ground,
        OnWater,
        UnderWater
    }

    public Place place = Place.Ground;

    /// <summary>
    /// Called on every swimming frame: only a player coming from the ground is switched, so a
    /// dive keeps its buttons.
    /// </summary>
    public void OnWaterEnter()
    {
        if (place == Place.Ground)
            SetPlace(Place.OnWater);
    }

    public void OnWaterSwimming()
    {
        SetPlace(Place.OnWater);
    }

    public void UnderWaterSwimming()
    {
        SetPlace(Place.UnderWater);
    }

    public void OnGroundEnter()
    {
        SetPlace(Place.Ground);
    }

    private void SetPlace(Place value)
    {
        place = value;
        foreach (GameObject o in groundButtons)
            o.SetActive(value == Place.Ground);
        foreach (GameObject o in waterButtons)
            o.SetActive(value == Place.OnWater);
        foreach (GameObject o in underwaterButtons)
            o.SetActive(value == Place.UnderWater);
    }
}
