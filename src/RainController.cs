/*
 * Keeps a rain particle system above and behind the player and eases its emission rate and the
 * rain sound's volume toward the Intensity target. While rain is active, RoofCheck polls once a
 * second for an obstacle overhead or the character being in water; either sets roof, which forces
 * intensity to zero. When fog is on, it also eases AverageFPS's fog range toward FogRange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RainController : MonoBehaviour
{
    private const float IntensityMax = 2000;
    [Range(0.0f, IntensityMax)]
    public float Intensity;
    public Transform Player;
    public AverageFPS AFPS;
    public MySound sndRain;

    private ParticleSystem ps;
    [HideInInspector]
    public float intensity;
    public float FogRange;
    private bool roof;
    private bool rain;
    private float ChechRoofDist = 15.5f;
    void Start()
    {
        ps = transform.GetChild(0).GetComponent<ParticleSystem>();
        FogRange = 1;
        AFPS.RangeFog = 1;
    }

    void FixedUpdate()
    { 
        // Inside FixedUpdate Time.deltaTime is the fixed step, so at 0.02 each step closes 0.4% of
        // the remaining gap.
        intensity = roof ? 0 : Mathf.Lerp(intensity, Intensity, Time.deltaTime / 5);
        if (MyGameManager.fog)
        {
            AFPS.RangeFog = Mathf.Lerp(AFPS.RangeFog, FogRange, Time.deltaTime / 5);
            AFPS.UpdateFog();
        }
        transform.position = Player.position + Vector3.up * 10 + Player.forward * -5;
        transform.rotation = Quaternion.Euler(0, Player.eulerAngles.y, 0);

        ParticleSystem.EmissionModule em = ps.emission;
        if (intensity > 10)
        {
            // Volume scales linearly with intensity; 1000 out of 2000 gives 0.5.
            sndRain.localVolume = 1 * (intensity / IntensityMax);
            sndRain.audio.volume = MySound.volume * sndRain.localVolume;
            em.rate = new ParticleSystem.MinMaxCurve(intensity);

            if (!rain && !roof)
            {
                sndRain.play(0f);
                rain = true;
                StartCoroutine(RoofCheck());
            }
        }
        else
        {
            if (rain && !roof)
            {
                sndRain.localVolume = 0;
                sndRain.stop();
                rain = false;
                StopAllCoroutines();
            }
            em.rate = new ParticleSystem.MinMaxCurve(0);
        }
    }

    IEnumerator RoofCheck()
    {
        while (true)
        {
            // The ray starts 15.5 units above the player and goes 15.5 further up, so it only
            // finds cover between 15.5 and 31 units overhead.
            roof = Physics.Raycast(Player.position + Vector3.up * ChechRoofDist, Vector3.up, ChechRoofDist);
            if (!roof)
            {
                roof = UserControlPerson.instance.m_Character.inWater;
            }
            yield return new WaitForSeconds(1);
        }
    }
}
