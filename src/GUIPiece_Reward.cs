/*
 * Reward popup: callers set the message, an optional coin or token count and the icon, then Show
 * it, and the collect button hides it.
 */
using UnityEngine;

public class GUIPiece_Reward : GUIPiece
{
	public GUIButton collectButton;
	public UILabel messageText;
	
	public GUITransition spriteIcon;
	public GUITransition tokens;
	public GUITransition coins;
	public UILabel coinsCount;
	public UILabel tokenCount;
	
	void onCollectButtonClick(GUIButton button){
		GUIPiece.Get<GUIPiece_Reward>().Hide();
	}
	public void changeMessageText(string str){
		messageText.text=str;
	}
	public void spriteIconShow(){
		spriteIcon.Show();
	}
	/// <summary>
	/// Formats the count with separators, then plays the tokens transition to reveal it.
	/// </summary>
	public void setToken(int count){
		tokenCount.text=count.ToString("N0");
		tokens.Show();
	}
	public void setCoins(int count){
		coinsCount.text=count.ToString("N0");
		coins.Show();
	}
	
	protected override void Awake()
	{
		base.Awake();
		collectButton.Clicked += onCollectButtonClick;
	}
}
