using Survival.Interface.Game.Roulette;
using UnityEngine;

/// <summary>
/// The roulette scene part: the egg roulette panel, under its own full-screen canvas.
/// </summary>
public class SceneRoulette : MonoBehaviour
{
    public static SceneRoulette instance;

    public PanelRoulette panelRoulette;

    void Awake()
    {
        instance = this;
    }
}
