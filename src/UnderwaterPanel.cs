using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while diving: the oxygen bar, the blue screen effect and a red pulse when the player is
/// out of air.
/// </summary>
public class UnderwaterPanel : MonoBehaviour
{
    private const float PULSE_TIME = 0.5f;

    public Image oxygenBar;
    public GameObject underwaterEffect;
    public Image pulse;

    private float pulseLeft;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetUnderwaterEffect(bool value)
    {
        if (underwaterEffect != null)
            underwaterEffect.SetActive(value);
    }

    /// <summary>
    /// Flashes the red pulse, which then fades out.
    /// </summary>
    public void DoPulseBack()
    {
        pulseLeft = PULSE_TIME;
    }

    private void Update()
    {
        PlayerStats stats = MyPlayer.instance.stats;
        if (oxygenBar != null)
            oxygenBar.fillAmount = stats.GetStatValue(StatEnum.OXYGEN) / Mathf.Max(1, stats.GetStatValue(StatEnum.MAX_OXYGEN));

        if (pulse != null)
        {
            pulseLeft = Mathf.Max(0, pulseLeft - Time.deltaTime);
            Color c = pulse.color;
            c.a = pulseLeft / PULSE_TIME;
            pulse.color = c;
        }
    }
}
