using UnityEngine;

/// <summary>
/// Keeps the player camera (m_cam) on the pivot of the active view, first or third person.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Transform m_cam;
    public Transform target;
    public float followSpeed = 10f;

    private void Awake()
    {
        if (m_cam == null && Camera.main != null)
            m_cam = Camera.main.transform;
    }

    public void SetTarget(Transform pivot)
    {
        target = pivot;
        if (m_cam != null && target != null)
        {
            m_cam.position = target.position;
            m_cam.rotation = target.rotation;
        }
    }

    private void LateUpdate()
    {
        if (m_cam == null || target == null)
            return;

        float t = Mathf.Clamp01(Time.deltaTime * followSpeed);
        m_cam.position = Vector3.Lerp(m_cam.position, target.position, t);
        m_cam.rotation = Quaternion.Slerp(m_cam.rotation, target.rotation, t);
    }
}
