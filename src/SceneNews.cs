using UnityEngine;

/// <summary>
/// The news scene part: the news panel, under its own full-screen canvas.
/// </summary>
public class SceneNews : MonoBehaviour
{
    public static SceneNews instance;

    public NewsPanel NewsPanel;

    void Awake()
    {
        instance = this;
    }
}
