/*
 * Loops a light's intensity along an animation curve every three seconds and keeps the parent's
 * third child active on each physics step. Start derives durability per second from the Torch
 * template spread over 300 seconds; 600 durability gives 2.
 */
using BelnoFen.Object;
using UnityEngine;

public class Torch : MonoBehaviour
{
    Light point;
    GameObject ps;
    public AnimationCurve ac;

    float timer;

    const float torchMaxTime = 5 * 60; // 5 min

    private float torchMaxDurability;
    private float DurabilityInSecond;
    void Start()
    {
        torchMaxDurability = ParseObjects.instance.items.GetTemplate("Torch").durability;
        DurabilityInSecond = torchMaxDurability / torchMaxTime;
        point = GetComponent<Light>();
        ps = transform.parent.GetChild(2).gameObject;
    }

    void FixedUpdate()
    {
        if (!ps.activeSelf)
        {
            ps.SetActive(true);
        }
        timer += Time.fixedDeltaTime;
        if (timer >= 3)
        {
            timer = 0;
        }
        point.intensity = ac.Evaluate(timer);
    }
}
