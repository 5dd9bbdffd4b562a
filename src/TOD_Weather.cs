// Stand-in for the Time of Day asset's weather component: kept with the game's code, because the
// game's copy of it drives the game's RainController.
using UnityEngine;

/// <summary>
/// Time of Day's weather, as the game changed it: every <see cref="timer"/> run-out a new weather
/// is rolled. Clear weather may turn bad (overcast, and a storm with rain half the time); bad
/// weather clears after a few rolls. Rain drives the rain controller and pulls the fog closer.
/// </summary>
public class TOD_Weather : MonoBehaviour
{
    private const float RollTime = 30f;
    private const float TurnBadChance = 0.3f;
    private const int BadRolls = 3;
    private const float RainIntensity = 2000f;
    private const float RainFogRange = 0.5f;

    public TOD_CloudType Clouds = TOD_CloudType.Few;
    public TOD_WeatherType Weather = TOD_WeatherType.Clear;
    public float timer = RollTime;     // seconds left until the next weather roll
    public bool isRainNow;
    public bool changeWeather;         // true while the weather is bad (overcast or storm)
    public int countWeather;           // rolls the bad weather has lasted
    public RainController rainController;

    /// <summary>
    /// A new game starts under clear skies.
    /// </summary>
    public void Init()
    {
        Clouds = TOD_CloudType.Few;
        Weather = TOD_WeatherType.Clear;
        timer = RollTime;
        isRainNow = false;
        changeWeather = false;
        countWeather = 0;
        ApplyRain();
    }

    private void Update()
    {
        timer -= Time.deltaTime;
        if (timer > 0)
            return;
        timer = RollTime;
        Roll();
    }

    private void Roll()
    {
        if (!changeWeather)
        {
            if (Random.value >= TurnBadChance)
                return;
            changeWeather = true;
            countWeather = 0;
            isRainNow = Random.value < 0.5f;
            Clouds = TOD_CloudType.Overcast;
            Weather = isRainNow ? TOD_WeatherType.Storm : TOD_WeatherType.Clear;
        }
        else if (++countWeather >= BadRolls)
        {
            changeWeather = false;
            countWeather = 0;
            isRainNow = false;
            Clouds = TOD_CloudType.Few;
            Weather = TOD_WeatherType.Clear;
        }
        ApplyRain();
    }

    private void ApplyRain()
    {
        if (rainController == null)
            return;
        rainController.Intensity = isRainNow ? RainIntensity : 0f;
        rainController.FogRange = isRainNow ? RainFogRange : 1f;
    }
}
