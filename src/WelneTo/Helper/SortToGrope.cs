/*
 * Editor context-menu tool that moves each direct child whose name contains strPrefix under the
 * Groupe transform. Children without the prefix stay where they are.
 */
using UnityEngine;


namespace WelneTo.Helper {
    public class SortToGrope : MonoBehaviour {
        public string strPrefix;
        public Transform Groupe;

        [ContextMenu("Sort")]
        public void Sort() {
            int count = transform.childCount;
            // Loops from the last child down, because reparenting removes children and would shift
            // the indices of those not yet visited.
            for (int i = count - 1; i >= 0; i--) {
                var child = transform.GetChild(i);

                var grope = GetParent(child);

                if (grope != null) {
                    child.transform.parent = grope;
                }

            }
        }

        private Transform GetParent(Transform child) {

            if (child.name.Contains(strPrefix))
                return Groupe;

            return null;
        }
    }
}
