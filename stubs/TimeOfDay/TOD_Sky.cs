// Stand-in for the Time of Day asset's sky (TOD_Sky, its cycle, the cloud and weather kinds): the
// sky keeps a date and hour (TOD_Sky.Instance.Cycle.Hour / .DateTime, both settable) that advances
// while it is active, a full day every DayLengthInMinutes of game time. Nothing is drawn.
using System;
using UnityEngine;

public enum TOD_CloudType { Few = 1, Overcast = 4 }

public enum TOD_WeatherType { Clear, Storm }

[Serializable]
public class TOD_CycleParameters
{
    [Range(0, 24)] public float Hour = 12;
    public int Day = 1;
    public int Month = 3;
    public int Year = 2000;

    public DateTime DateTime
    {
        get => new DateTime(Year, Month, Day).AddHours(Hour);
        set
        {
            Year = value.Year; Month = value.Month; Day = value.Day;
            Hour = (float)value.TimeOfDay.TotalHours;
        }
    }
}

public class TOD_Sky : MonoBehaviour
{
    private static TOD_Sky instance;

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();
    public float DayLengthInMinutes = 30;
    public bool ProgressTime = true;

    public static TOD_Sky Instance => instance != null ? instance : instance = FindObjectOfType<TOD_Sky>();

    private void Awake() { if (instance == null) instance = this; }

    private void Update()
    {
        if (!ProgressTime || DayLengthInMinutes <= 0) return;
        float hour = Cycle.Hour + Time.deltaTime * 24f / (DayLengthInMinutes * 60f);
        if (hour < 24) Cycle.Hour = hour;
        else Cycle.DateTime = new DateTime(Cycle.Year, Cycle.Month, Cycle.Day).AddDays(1).AddHours(hour - 24);
    }
}
