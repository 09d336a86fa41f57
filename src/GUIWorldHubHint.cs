/*
 * Shows the tap-to-enter hint once the title screen has been open for four seconds, and gives its
 * label a dark drop shadow.
 */
using UnityEngine;

//点击开始游戏的提示
public class GUIWorldHubHint : MonoBehaviour
{
	private const string TAP_TO_ENTER = "TAP_TO_ENTER";

	public GUITransition transition;
	
	public void Update()
	{
	    // This is checked every frame, so the hint also disappears as soon as the title screen
	    // closes.
	    float timeToShow = 4;
	    
		GUIScreen_Title titleScreen = GUIScreen.Get<GUIScreen_Title>();
		transition.SetVisible(titleScreen.IsOpen && titleScreen.TimeSinceOpen >= timeToShow, false);
	}
	
	public void OnEnable()
	{
		Transform labelTransform = transition.transform.FindChild("ProfileLabel");
		
		UILabel label = labelTransform.GetComponent<UILabel>();
		// Sets the label text from the TAP_TO_ENTER localization term.
		GUIUtils.SetTerm(labelTransform.GetComponent<UILabel>(), TAP_TO_ENTER);
		label.effectStyle = UILabel.Effect.Shadow;
		label.effectColor = GameTools.GetColor(0, 0, 0, 227);
		label.effectDistance = new Vector2(5, 5);
	}
}
