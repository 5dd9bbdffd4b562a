using UnityEngine;

/// <summary>
/// View distance of the main camera and the linear fog that follows it; RangeFog scales the fog
/// (rain pulls it closer).
/// </summary>
public class AverageFPS : MonoBehaviour
{
    private const float FOG_START = 0.25f;

    public CameraClipLayer cameraClipLayer = new CameraClipLayer();

    public float RangeFog { get; set; } = 1;

    public void SetMainCameraFarClipPlane(float distance)
    {
        Camera.main.farClipPlane = distance;
        UpdateFog();
    }

    /// <summary>
    /// Fog ends at the far clip plane times RangeFog and starts at FOG_START of that.
    /// </summary>
    public void UpdateFog()
    {
        RenderSettings.fog = MyGameManager.fog;
        RenderSettings.fogEndDistance = Camera.main.farClipPlane * RangeFog;
        RenderSettings.fogStartDistance = RenderSettings.fogEndDistance * FOG_START;
    }
}
