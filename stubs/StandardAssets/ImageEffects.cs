// Stand-in for Unity Standard Assets' image effects: GlobalFog is a camera component the game
// only switches on and off (its enabled flag is kept); no image is processed.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour { }
}
