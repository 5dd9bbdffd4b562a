/*
 * Makes a floating joystick: a press anywhere on the panel moves the joystick base to the touch
 * point, shows it and passes the press to the Joystick. Drags are forwarded to it. A release hides
 * it after a 0.1 s delay, and a new press within that delay cancels the pending release. Losing
 * application focus releases it at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class PanelJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Transform basejoystick;
    public Joystick joystick;

    public bool isShow = false;

    public void OnPointerDown(PointerEventData eventData)
    {        
        // Cancelling first lets a quick re-press keep the joystick already shown. While isShow is
        // set, the base is not moved.
        CancelInvoke("PointerUp");
        if (isShow)
            return;

        isShow = true;

        basejoystick.transform.position = eventData.position;
        basejoystick.gameObject.SetActive(true);

        joystick.OnPointerDown(eventData);       
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Invoke("PointerUp", 0.1f);
    }

    public void PointerUp()
    {
        isShow = false;

        joystick.PointerUp();
        basejoystick.gameObject.SetActive(false);       
    }

    public void OnDrag(PointerEventData data)
    {
        joystick.OnDrag(data);
    }

    public void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            PointerUp();           
        }
    }
}
