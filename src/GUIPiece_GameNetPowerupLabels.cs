/*
 * Owns world-space labels that follow game objects. AddLabel creates each one under this piece and
 * tracks it in m_labels, Reset destroys them all, and each frame hidden labels are destroyed and
 * dropped from the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIPiece_GameNetPowerupLabels : GUIPiece
{
	public GUIWorldSpaceLabel labelPrefab;

	public List<GUIWorldSpaceLabel> m_labels = new List<GUIWorldSpaceLabel>();

	public GUIWorldSpaceLabel AddLabel(string costumeIconName, string text, string powerupIconName, GameObject followObject, Vector3 followPosOffset)
	{
		var label = TransformUtils.Instantiate<GUIWorldSpaceLabel>(labelPrefab, transform);
		label.transform.localScale = Vector3.one;
		label.CostumeIconName = costumeIconName;
		label.Text = text;
		label.IconName = powerupIconName;
		label.Follower.Target = followObject;
		label.Follower.Offset = followPosOffset;
		label.ShowLabel();
		m_labels.Add(label);
		return label;
	}

	public void Reset()
	{
		m_labels.ForEach(label => { if (label) Destroy(label.gameObject); });
		m_labels.Clear();
	}

	protected override void OnShowing()
	{
		base.OnShowing();
	}
	
	protected override void OnHiding()
	{
		base.OnHiding();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Unity defers Destroy to the end of the frame, so a label destroyed here leaves the list
		// on a later frame's RemoveAll.
		m_labels.ForEach(label => { if (label) if (label.IsHidden) Destroy(label.gameObject); });
		m_labels.RemoveAll(label => !label || !label.gameObject);
	}

}
