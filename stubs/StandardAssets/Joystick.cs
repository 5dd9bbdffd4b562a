// Stand-in for Unity Standard Assets' on-screen Joystick (CrossPlatformInput): the stick the floating
// PanelJoystick moves, feeding the Horizontal and Vertical virtual axes.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>
    /// The game's copy of the Standard Assets on-screen stick: dragging moves the stick up to
    /// MOVEMENT_RANGE from where the touch began and feeds the two virtual axes (-1..1);
    /// PointerUp (also callable without an event) recentres it.
    /// </summary>
    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private const int MOVEMENT_RANGE = 100;

        private Vector3 m_StartPos;
        private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
        private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;

        private void OnEnable()
        {
            m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis("Horizontal");
            CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
            m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis("Vertical");
            CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
        }

        private void Start()
        {
            m_StartPos = transform.position;
        }

        private void OnDisable()
        {
            m_HorizontalVirtualAxis.Remove();
            m_VerticalVirtualAxis.Remove();
        }

        private void UpdateVirtualAxes(Vector3 value)
        {
            Vector3 delta = (value - m_StartPos) / MOVEMENT_RANGE;
            m_HorizontalVirtualAxis.Update(delta.x);
            m_VerticalVirtualAxis.Update(delta.y);
        }

        /// <summary>
        /// The stick starts where it stands now, as the floating base may just have moved.
        /// </summary>
        public void OnPointerDown(PointerEventData data)
        {
            m_StartPos = transform.position;
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 offset = new Vector3(data.position.x, data.position.y, 0) - m_StartPos;
            offset = Vector3.ClampMagnitude(offset, MOVEMENT_RANGE);
            transform.position = m_StartPos + offset;
            UpdateVirtualAxes(transform.position);
        }

        public void OnPointerUp(PointerEventData data)
        {
            PointerUp();
        }

        public void PointerUp()
        {
            transform.position = m_StartPos;
            UpdateVirtualAxes(m_StartPos);
        }
    }
}
