/*
 * When this object is selected, passes the selection to the first objectList entry that is
 * non-null and active, so array order sets the priority.
 */
using UnityEngine;

public class NGUI_SelectionPropagator : MonoBehaviour
{
    public UIButtonKeys[] objectList;

    public void OnSelect(bool isSelected)
    { 
        if (isSelected)
        {
            for (int i = 0;i < objectList.Length; i++)
            {
                if (objectList[i] && objectList[i].gameObject.activeInHierarchy)
                {
                    NGUIManager.SetSelectedObject(objectList[i].gameObject);
                    return;
                }
               
            }
        }
    }
}
