using UnityEngine;
using I2.Loc;

/// <summary>
/// Helpers for the NGUI screens: translated text, UI size and placing effects on widgets.
/// </summary>
public static class GUIUtils
{
	/// <summary>
	/// The UI's virtual size in pixels: the root's fixed height, and the width that matches the
	/// screen's aspect.
	/// </summary>
	public static int UIHeight
	{
		get { return GUIScreenManager.Instance.uiRoot.activeHeight; }
	}

	public static int UIWidth
	{
		get { return Mathf.RoundToInt((float)UIHeight * Screen.width / Screen.height); }
	}

	public static Vector2 UISize
	{
		get { return new Vector2(UIWidth, UIHeight); }
	}

	/// <summary>
	/// The translation of term in the current language, formatted with args when given.
	/// </summary>
	public static string GetTermTranslation(string term, params object[] args)
	{
		string text = LocalizationManager.GetTermTranslation(term);
		return args.Length > 0 ? string.Format(text, args) : text;
	}

	public static void SetTerm(UILabel label, string term, params object[] args)
	{
		label.text = GetTermTranslation(term, args);
	}

	/// <summary>
	/// Creates prefab at widget's centre on widget's layer, just in front of it (nearer the UI
	/// camera) or just behind it.
	/// </summary>
	public static T Instantiate<T>(T prefab, UIWidget widget, bool isInFront, bool pooled = false) where T : Object
	{
		T instance = TransformUtils.Instantiate(prefab, widget.transform, true, pooled);
		Transform transform = TransformUtils.GetTransform(instance);
		transform.localPosition = new Vector3(0f, 0f, isInFront ? -1f : 1f);
		TransformUtils.SetLayerRecursively(transform, widget.gameObject.layer);
		return instance;
	}

	/// <summary>
	/// Where a world position seen by camera appears in parent's local space on the UI.
	/// </summary>
	public static Vector3 WorldToLocalPosition(Camera camera, Vector3 worldPosition, Transform parent)
	{
		Vector3 viewportPos = camera.WorldToViewportPoint(worldPosition);
		viewportPos.z = 0f;
		Vector3 uiWorldPos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
		Vector3 localPos = parent.InverseTransformPoint(uiWorldPos);
		localPos.z = 0f;
		return localPos;
	}

	/// <summary>
	/// As above, for a position seen by the main game camera.
	/// </summary>
	public static Vector3 WorldToLocalPosition(Vector3 worldPosition, Transform parent)
	{
		return WorldToLocalPosition(MainCamera.Instance.GetComponent<Camera>(), worldPosition, parent);
	}
}
