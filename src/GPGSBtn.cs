/*
 * On Amazon builds it hides its game object; on other builds it subscribes to EventGPGSLogin in
 * Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGSBtn : MonoBehaviour
{
    void Awake()
    {
        if (BuildSettings.Market == TargetMarket.AMAZON)
        {
            SetActive(false);
        }
        else
        {
            Events.instance.AddListener<EventGPGSLogin>(GPGSLoginListener);
        }
    }
    void OnDestroy()
    {
        Events.instance.RemoveListener<EventGPGSLogin>(GPGSLoginListener);
    }
    void GPGSLoginListener(EventGPGSLogin arg)
    {
    }
    void SetInteractable(bool value)
    {
        // Does nothing when the object has no Button component.
        Button button = GetComponent<Button>();
        if (button != null)
            button.interactable = value;
    }
    void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
