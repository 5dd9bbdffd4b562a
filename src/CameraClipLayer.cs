using UnityEngine;

/// <summary>
/// Per-layer cull distances of the main camera: under water every layer is cut at
/// underwaterDistance; by default the far clip plane applies.
/// </summary>
[System.Serializable]
public class CameraClipLayer
{
    public float underwaterDistance = 150;

    public void UnderwaterClipLayer()
    {
        float[] distances = new float[32];
        for (int i = 0; i < distances.Length; i++)
        {
            distances[i] = underwaterDistance;
        }
        Camera.main.layerCullDistances = distances;
    }

    public void DefaultClipLayer()
    {
        Camera.main.layerCullDistances = new float[32];
    }
}
