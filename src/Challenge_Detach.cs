/*
 * Counts each attachment removal where the player category and the attachment category match. An
 * empty requirement matches any value.
 */
using System;

public class Challenge_Detach : Challenge_Count
{
	[Serializable]
	public class DetachRequirements
	{
		public string playerCategory;

		public string attachmentCategory;
	}

	public DetachRequirements detachRequirements;

	private void OnDetach(Player player, Attachment attachment)
	{
		if (Challenge.CheckPlayerCategory(player, detachRequirements.playerCategory) && (string.IsNullOrEmpty(detachRequirements.attachmentCategory) || attachment.attachmentCategory == detachRequirements.attachmentCategory))
		{
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.AttachmentRemoved += OnDetach;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.AttachmentRemoved -= OnDetach;
	}
}
