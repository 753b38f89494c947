/*
 * Turns horizontal swipes and the "Horiz" axis into BrowseLeft and BrowseRight calls on listener,
 * but only while listener is the topmost NGUI screen. During a drag it feeds the horizontal mouse
 * offset to the listener's IHorizontalDraggable component.
 */
using UnityEngine;

public class HorizontalBrowserInput : MonoBehaviour
{
	public NGUIScreen_Base listener;
	void Start()
	{
		draggable = (IHorizontalDraggable)listener.GetComponent(typeof(IHorizontalDraggable));
	}
	private float nextInputTime = 0;

	private IHorizontalDraggable draggable;

	/// <summary>
	/// Set while another screen is on top, so the first frame back ignores a held or released
	/// button from a press that began elsewhere.
	/// </summary>
	private bool mBackgrounded = false;
	private Vector3 startMousePos = Vector3.zero;
	void Update()
	{
		if (listener == null || listener != NGUIManager.TopMostScreen())
		{
			mBackgrounded = true;
			return;
		}

		float time = RealTime.time;

		if (Input.GetMouseButtonDown(0))
		{
			startMousePos = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0) && !mBackgrounded)
		{
			Vector3 offset = Input.mousePosition - startMousePos;
			offset.y = 0;
			draggable.UpdateOffset(offset);
		}
		else if (Input.GetMouseButtonUp(0) && !mBackgrounded)
		{
			Vector3 dragOffset = Input.mousePosition - startMousePos;
			draggable.UpdateOffset(Vector3.zero);
			// A drag of more than 200 pixels is needed. Dragging left (negative x) browses right.
			if (dragOffset.x < -200)
				listener.BrowseRight();
			else if (dragOffset.x > 200)
				listener.BrowseLeft();
		}

		mBackgrounded = false;


		float Horiz = RTSInput.GetAxis("Horiz");

		// Holding the axis past 0.75 repeats every 0.5 s of real time. Releasing it resets
		// nextInputTime to now, so the next push fires on the following frame.
		bool right = Horiz > 0.75f;
		bool left = Horiz < -0.75f;

		if (right || left)
		{
			if (nextInputTime < time)
			{
				nextInputTime = time + 0.5f;

				if (right)
				{
					listener.BrowseRight();
				}

				if (left)
				{
					listener.BrowseLeft();
				}
			}
		}
		else
		{
			nextInputTime = time;
		}

	}
}
