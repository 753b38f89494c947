/*
 * Scrolls the enclosing UIScrollView so the selected child stays inside the clipped panel during
 * controller or keyboard navigation. Start walks up from this object, itself included, to the
 * nearest UIScrollView. Update acts only when the selection changes to a new object inside that
 * view.
 */
using UnityEngine;


public class NGUI_ListKeepSelectedVisible : MonoBehaviour
{
    private GameObject mGO;
	private GameObject lastFollowed;
	
	private UIScrollView draggablePanel;
	private Transform mTrans;
	
	void Start()
	{
        mGO = gameObject;
        mTrans = transform;
		
		// WATCHOUT! Assumption... your buttons are a few layers deep perhaps (children of panel's children)
		// Traverse up to panel
		Transform aTrans = transform;
		while (aTrans)
		{
			draggablePanel = aTrans.gameObject.GetComponent<UIScrollView>();
			aTrans = aTrans.transform.parent;
			if (draggablePanel)
				break;
		}
	}

    void Update()
    {
        if (enabled
            && mGO.activeInHierarchy
            && UICamera.selectedObject != null
            && UICamera.selectedObject != lastFollowed
            )
        {
            if (!UICamera.selectedObject.transform.IsChildOf(draggablePanel.transform))
                return;
            
            // Touch and mouse users scroll by hand, so only other schemes trigger auto-scrolling.
            if (UICamera.currentScheme == UICamera.ControlScheme.Touch || UICamera.currentScheme == UICamera.ControlScheme.Mouse)
                    return;

			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(draggablePanel.transform, UICamera.selectedObject.transform);

            UIPanel panel = GetComponent<UIPanel>();
            // Gets the offset that moves the selected widget's bounds inside this object's UIPanel
            // clip area. It requires a UIPanel on this same object.
            Vector3 constraint = panel.CalculateConstrainOffset((Vector2)bounds.min, (Vector2)bounds.max, true);

            // Drops the axis the scroll view cannot move on, so a vertical list never shifts
            // sideways.
            if (draggablePanel.movement == UIScrollView.Movement.Vertical)
                constraint.x = 0;
            else if (draggablePanel.movement == UIScrollView.Movement.Horizontal)
                constraint.y = 0;
            
            if (constraint.sqrMagnitude > 0.000001f)
            {
                SpringPanel.Begin(panel.gameObject, mTrans.localPosition + constraint, 13f);
				// lastFollowed changes only when a move was started, so a selection that is
				// already visible is checked again each frame.
				lastFollowed = UICamera.selectedObject;
            }
        }
    }

    public void OnSelect(bool isSelected)
    {
    }
}
