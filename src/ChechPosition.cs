/*
 * Editor tool that removes children lying within one unit of an earlier sibling, keeping the first
 * of each close pair.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChechPosition : MonoBehaviour
{
    [ContextMenu("Check")]
    public void Check()
    {
        int destroyCount = 0;
        for(int i = 0; i < this.transform.childCount; i++)
        {
            Vector3 iCurPos = transform.GetChild(i).position;
            for(int j = i+1; j < this.transform.childCount; j++)
            {
                Transform jCur = this.transform.GetChild(j);
                Vector3 jCurPos = jCur.position;
                float dist = Vector3.Distance(iCurPos, jCurPos);
                if(dist < 1f)
                {
                    destroyCount++;
                    // DestroyImmediate removes the child at once, so the next sibling shifts into
                    // index j, and j-- re-checks that index.
                    DestroyImmediate(jCur.gameObject);
                    j--;
                }
            }
            
            
        }
        Debug.Log("Check end. Destroy: " + destroyCount);
            
    }
}
