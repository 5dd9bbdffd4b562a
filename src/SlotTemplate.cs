using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the UI item slots: an icon, a count label, a button and a toggle; hidden slots are kept
/// for reuse.
/// </summary>
public class SlotTemplate : MonoBehaviour
{
    public Image imgIcon;
    public Text txtCount;
    public Button btn;
    public Toggle toggle;

    public void SetSprite(Sprite sprite)
    {
        if (imgIcon != null)
            imgIcon.sprite = sprite;
    }

    /// <summary>
    /// A single item shows no number.
    /// </summary>
    public void SetCount(int count)
    {
        if (txtCount != null)
            txtCount.text = count > 1 ? count.ToString() : string.Empty;
    }

    public void SetBtnInteractable(bool value)
    {
        if (btn != null)
            btn.interactable = value;
    }

    public void SetToogleInteractable(bool value)
    {
        if (toggle != null)
            toggle.interactable = value;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The sprite is cleared so the icon can be unloaded.
    /// </summary>
    public void Hide()
    {
        SetSprite(null);
        gameObject.SetActive(false);
    }
}
