/*
 * Editor context-menu tools for replacing each child with an instance of Template and for logging
 * the children's mean scale. Swap copies parent, position, rotation and scale. When both objects
 * carry a UniqueObject, it also copies typeId and uniqueId. Outside the Windows editor, the copy
 * takes the template's name and the old child is destroyed.
 */
using UnityEngine;


namespace WelneTo.Helper {
    public class SwapOnPrefab : MonoBehaviour {
        public GameObject Template;

        [ContextMenu("Swap")]
        public void Swap() {
            int count = transform.childCount;
            // Counting down from the original last index visits only the children present at the
            // start. The copies join the same parent and are appended after them.
            for (int i = count - 1; i >= 0; i--) {
                var child = transform.GetChild(i);

                GameObject newGo = Instantiate(Template);
                newGo.transform.parent = child.transform.parent;
                newGo.transform.position = child.transform.position;
                newGo.transform.rotation = child.transform.rotation;
                newGo.transform.localScale = child.transform.localScale;

                var uo = child.GetComponent<UniqueObject>();
                var newUo = newGo.GetComponent<UniqueObject>();

                if(uo!=null && newUo != null) {
                    newUo.typeId = uo.typeId;
                    newUo.uniqueId = uo.uniqueId;
                }

                if (Application.platform != RuntimePlatform.WindowsEditor) {
                    newGo.name = Template.name;
                    Destroy(child.gameObject);
                }
            }
        }

        [ContextMenu("Delta Scale")]
        public void DeltaScale() {
            int count = transform.childCount;

            Vector3 sum = Vector3.zero;
            for (int i = count - 1; i >= 0; i--) {
                var child = transform.GetChild(i);
                sum += child.transform.localScale;
            }
            // With no children the count is zero, and dividing the zero sum gives NaN components.
            sum /= (float)count;

            Debug.Log(name + " " + count + " " + sum);
        }
    }
}
