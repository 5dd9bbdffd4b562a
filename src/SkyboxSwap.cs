/*
 * Drives a blended six-sided skybox from the TOD_Sky hour. Each frame the hour is bucketed into
 * Morning, Day, Evening or Night. Only when the bucket changes does SetTimeOfDay load new primary
 * textures and tween the material's _Blend with DOTween. Start fills the secondary "…1" texture
 * slots once with EveningTextures, so Morning and Evening fade toward the evening sky while Day
 * and Night fade in from it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SkyboxSwap : MonoBehaviour
{
    public enum TimeOfDay
    {
        Day,
        Night,
        Evening,
        Morning
    }

    /// <summary>
    /// Each list needs at least six textures, in the order front, back, left, right, up, down, or
    /// SetMaterialTexture throws.
    /// </summary>
    public List<Texture> DayTextures = new List<Texture>();
    public List<Texture> NightTextures = new List<Texture>();
    public List<Texture> EveningTextures = new List<Texture>();
    /// <summary>
    /// Must expose the six primary texture slots, the six "…1" slots and a _Blend float.
    /// </summary>
    public Material SkyboxMaterial;
    private TimeOfDay _timeOfDay;
    /// <summary>
    /// Length in seconds of each non-instant fade, which runs linearly.
    /// </summary>
    public float _swapDuration = 30f;
    private float _morningStart = 5f;
    private float _dayStart = 7f;
    private float _eveningStart = 17f;
    private float _nightStart = 19f;

    public void Start()
    {
        // instant skips the tween, so the first frame already shows the final mix for the current
        // period.
        TimeOfDay time = UpdateTimeOfDay();
        SetTimeOfDay(time, true);
        SetMaterialEveningTexture(EveningTextures);
    }

    public void Update()
    {
        TimeOfDay time = UpdateTimeOfDay();
        if (time != _timeOfDay)
        {
            SetTimeOfDay(time);
        }
    }

    /// <summary>
    /// The bounds are strict, so hours exactly equal to 0, 5, 7, 17 or 19 match no bucket and fall
    /// through to Day. For example, 6.5 gives Morning, 18 gives Evening and 3 gives Night.
    /// </summary>
    private TimeOfDay UpdateTimeOfDay()
    {
        if (TOD_Sky.Instance.Cycle.Hour > _morningStart && TOD_Sky.Instance.Cycle.Hour < _dayStart)
        {
            return TimeOfDay.Morning;
        }

        if (TOD_Sky.Instance.Cycle.Hour > _dayStart && TOD_Sky.Instance.Cycle.Hour < _eveningStart)
        {
            return TimeOfDay.Day;
        }

        if (TOD_Sky.Instance.Cycle.Hour > _eveningStart && TOD_Sky.Instance.Cycle.Hour < _nightStart)
        {
            return TimeOfDay.Evening;
        }

        if (TOD_Sky.Instance.Cycle.Hour > _nightStart && TOD_Sky.Instance.Cycle.Hour < 24 ||
            TOD_Sky.Instance.Cycle.Hour > 0 && TOD_Sky.Instance.Cycle.Hour < _morningStart)
        {
            return TimeOfDay.Night;
        }

        return TimeOfDay.Day;
    }

    private void SetTimeOfDay(TimeOfDay timeOfDay, bool instant = false)
    {
        _timeOfDay = timeOfDay;

        // Day and Night set the new primary textures, start _Blend at 1 (the evening slots) and
        // run it down to 0. Evening and Morning set Day or Night textures as primary, start at 0
        // and run up to 1, toward the evening slots. DOKill stops any fade still running on the
        // material, so two tweens never drive _Blend at once.
        switch (timeOfDay)
        {
            case TimeOfDay.Day:
                SetMaterialTexture(DayTextures);
                SkyboxMaterial.DOKill();
                SkyboxMaterial.SetFloat("_Blend", 1f);
                if (instant)
                {
                    SkyboxMaterial.SetFloat("_Blend", 0);
                }
                else
                {
                    SkyboxMaterial.DOFloat(0f, "_Blend", _swapDuration).SetEase(Ease.Linear);
                }

                break;
            case TimeOfDay.Night:
                SetMaterialTexture(NightTextures);
                SkyboxMaterial.SetFloat("_Blend", 1f);
                SkyboxMaterial.DOKill();

                if (instant)
                {
                    SkyboxMaterial.SetFloat("_Blend", 0);
                }
                else
                {
                    SkyboxMaterial.DOFloat(0f, "_Blend", _swapDuration).SetEase(Ease.Linear);
                }

                break;
            case TimeOfDay.Evening:
                SkyboxMaterial.DOKill();
                SkyboxMaterial.SetFloat("_Blend", 0f);
                SetMaterialTexture(DayTextures);
                if (instant)
                {
                    SkyboxMaterial.SetFloat("_Blend", 1);
                }
                else
                {
                    SkyboxMaterial.DOFloat(1f, "_Blend", _swapDuration).SetEase(Ease.Linear);
                }

                break;
            case TimeOfDay.Morning:
                SkyboxMaterial.DOKill();
                SkyboxMaterial.SetFloat("_Blend", 0f);
                SetMaterialTexture(NightTextures);
                if (instant)
                {
                    SkyboxMaterial.SetFloat("_Blend", 1);
                }
                else
                {
                    SkyboxMaterial.DOFloat(1f, "_Blend", _swapDuration).SetEase(Ease.Linear);
                }

                break;
        }
    }

    private void SetMaterialTexture(List<Texture> texturesToSwap)
    {
        SkyboxMaterial.SetTexture("_FrontTex", texturesToSwap[0]);
        SkyboxMaterial.SetTexture("_BackTex", texturesToSwap[1]);
        SkyboxMaterial.SetTexture("_LeftTex", texturesToSwap[2]);
        SkyboxMaterial.SetTexture("_RightTex", texturesToSwap[3]);
        SkyboxMaterial.SetTexture("_UpTex", texturesToSwap[4]);
        SkyboxMaterial.SetTexture("_DownTex", texturesToSwap[5]);
    }

    /// <summary>
    /// Fills the secondary slots that _Blend fades toward at 1; Start calls this once and nothing
    /// later replaces them.
    /// </summary>
    private void SetMaterialEveningTexture(List<Texture> texturesToSwap)
    {
        SkyboxMaterial.SetTexture("_FrontTex1", texturesToSwap[0]);
        SkyboxMaterial.SetTexture("_BackTex1", texturesToSwap[1]);
        SkyboxMaterial.SetTexture("_LeftTex1", texturesToSwap[2]);
        SkyboxMaterial.SetTexture("_RightTex1", texturesToSwap[3]);
        SkyboxMaterial.SetTexture("_UpTex1", texturesToSwap[4]);
        SkyboxMaterial.SetTexture("_DownTex1", texturesToSwap[5]);
    }
}
