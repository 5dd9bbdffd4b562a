/*
 * Shows the balance of one currency in a text field. It refreshes whenever an EventUpdateBalance
 * for that currency is raised while the object is enabled. The listener is added in OnEnable and
 * removed in OnDisable, and the value is read again on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalanceWindow : MonoBehaviour
{
    public Currency currency;
    public Text textFild;
    public Image imgIcon;

    /// <summary>
    /// Guards AddListener and RemoveListener so the handler is never registered twice or removed
    /// when it is absent.
    /// </summary>
    private bool isListener = false;

    void Start()
    {
        if (imgIcon != null)
        {
            imgIcon.sprite = MyLoad.GetIcon(currency);           
        }
    }

    void OnEnable()
    {
        AddListener();
        UpdateBalance();
    }

    void OnDisable()
    {
        RemoveListener();
    }

    void UpdateBalanceListener(EventUpdateBalance arg)
    {
        if (arg.currency == currency)
        {
            UpdateBalance();
        }
    }

    void UpdateBalance()
    {
        textFild.text = Balance.Get(currency).ToString();
    }

    void AddListener()
    {
        if (isListener)
            return;

        isListener = true;
        Events.instance.AddListener<EventUpdateBalance>(UpdateBalanceListener);
    }

    void RemoveListener()
    {
        if (!isListener)
            return;

        isListener = false;

        Events.instance.RemoveListener<EventUpdateBalance>(UpdateBalanceListener);
    }
}
