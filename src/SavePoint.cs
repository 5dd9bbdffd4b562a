/*
 * Empty MonoBehaviour; attaching it adds no behavior to a GameObject.
 */
using UnityEngine;

public class SavePoint : MonoBehaviour {
}
