/*
 * Empty MonoBehaviour with no members or behavior of its own.
 */
using BelnoFen.Game.Utility.WorldCell;
using UnityEngine;

namespace BelnoFen.Game.Utility.WorldCell {
	public class WorldToCellGroupe : MonoBehaviour {
		
	}
}
