// Stand-in for Unity Standard Assets' third-person character namespace, which a game file imports.
// The game drives its character with its own ThirdPersonCharacter and UserControlPerson; the stock
// user-control script stays an empty component here.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonUserControl : MonoBehaviour { }
}
