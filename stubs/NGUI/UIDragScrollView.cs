// Stands in for NGUI's UIDragScrollView: passes the presses and drags of its object to the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	UIScrollView findScrollView()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIScrollView scrollView = t.GetComponent<UIScrollView>();
			if (scrollView != null)
				return scrollView;
		}
		return null;
	}

	void OnPress(bool isPressed)
	{
		UIScrollView scrollView = findScrollView();
		if (scrollView != null)
			scrollView.Press(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView scrollView = findScrollView();
		if (scrollView != null)
			scrollView.Drag(delta);
	}
}
