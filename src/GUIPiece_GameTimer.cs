/// <summary>
/// Writes a time to a label, rounded up to whole seconds or with two decimals, and follows the
/// notification piece's target-score visibility.
/// </summary>
public class GUIPiece_GameTimer : GUIPiece
{
	public UILabel timerText;
	public GUITransition notificationTransition;

	public void SetTime(float time, bool roundUpToSeconds = false)
	{
		if(roundUpToSeconds)
			timerText.text = UnityEngine.Mathf.CeilToInt(time).ToString();
		else
			timerText.text = time.ToString("0.00");
    }

    protected override void OnUpdate()
	{
		notificationTransition.SetVisible(GUIPiece.Get<GUIPiece_GameNotification>().IsShowingTargetScore, false);
	}
}
