/*
 * On each physics step, moves this particle system to the Player's x and z at a fixed height of
 * 35. It then starts or stops the effect depending on whether that height is at most 39.
 */
using UnityEngine;

public class WaterCircle : MonoBehaviour {
    public Transform player;
    public Transform water;
    private Transform tr;
    private ParticleSystem ps;
    private Vector3 pos;

    // Use this for initialization
    void Start () {
        // An object tagged Player must exist at Start, because FixedUpdate reads its position on
        // every step.
        player = GameObject.FindGameObjectWithTag("Player").transform;
        tr = transform;
        ps = GetComponent<ParticleSystem>();
    }

    void FixedUpdate () {
        pos = player.position;
        tr.position = new Vector3(player.position.x, 35, player.position.z );

        if (tr.position.y <= 39 && !ps.isPlaying)
        {
            ps.Play();
        }
        else if (tr.position.y > 39 && ps.isPlaying)
        {
            ps.Stop();
        }
    }
}
