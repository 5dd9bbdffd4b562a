/*
 * Editor context-menu tool that places a copy of newTemplate beside each child, matching the
 * child's parent, scale and rotation. The children themselves are left in place.
 */
using UnityEngine;


namespace WelneTo.Helper {
    public class SwapAndCorrectPrefab : MonoBehaviour {
        public GameObject newTemplate;
        public GameObject oldTemplate;

        [ContextMenu("Swap")]
        public void Swap() {
            // This offset shifts each copy from its child. For example, old at (1,0,0) and new at
            // (0,0,0) put every copy one unit toward -x of its child.
            var dPos = oldTemplate.transform.position - newTemplate.transform.position;

            int count = transform.childCount;
            for (int i = count - 1; i >= 0; i--) {
                var child = transform.GetChild(i);

                GameObject newGo = Instantiate(newTemplate);
                newGo.transform.parent = child.transform.parent;
                newGo.transform.localScale = child.transform.localScale;
                newGo.transform.position = child.transform.position - dPos;
                newGo.transform.rotation = child.transform.rotation;
            }
        }
    }
}
