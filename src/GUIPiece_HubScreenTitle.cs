/*
 * Drives the hub title bar: it sets the localized title, toggles the close button and a
 * reward-video sprite, and runs the rewarded video flow. OnAdverButtonClicked logs an event named
 * for whichever of the versus or shop screens is open. It then either mutes audio and starts the
 * video with CallbackVedioReward as the callback, or shows the Reward piece with a no-video
 * message. CallbackVedioReward restores the volume, parses the JSON result, credits coins or
 * tokens by a remote setting, shows the Reward piece and saves.
 */
using UnityEngine;
using Prime31;
public class GUIPiece_HubScreenTitle : GUIPiece
{
	public UILabel titleLabel;
	public UISprite reviveSprite; //判断视频广告是否免费展示
	
	public GameObject closeButtonObject;
	
	/// <summary>
	/// Volume is restored first to undo the mute from OnAdverButtonClicked. When finished is 0 only
	/// a failure message is set; otherwise awards go to coins or tokens by the AdVideoRewardType
	/// online value, and any other value credits nothing but still shows success. The Reward piece
	/// is shown and the save is written in both cases.
	/// </summary>
	public void CallbackVedioReward(string msg){
		AudioListener.volume=1f;//打开声音
		var dic = JsonExtensions.dictionaryFromJson(msg);
		int awards = dic["awards"].GetHashCode();
		int finished = dic["finished"].GetHashCode();
		string rewardType = Yodo1SDKManager.GetUMOnlineParams("AdVideoRewardType");
		if(finished == 0){
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(  GUIUtils.GetTermTranslation("REWARD_VIDEO_FAIL"));
			Yodo1SDKManager.EventWithJson("AD_STATE","FAIL");
		}else{
			if(rewardType.Equals("Coins")){
				SaveGameManager.AddCoins(awards);
				GUIPiece.Get<GUIPiece_Reward>().setCoins(awards);
			}else if(rewardType.Equals("Token")){
				GUIPiece.Get<GUIPiece_Reward>().setToken(awards);
				SaveGameManager.AddTokens(awards);
			}
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(  GUIUtils.GetTermTranslation("REWARD_VIDEO_SUCCESS"));
			GUIPiece.Get<GUIPiece_Reward>().spriteIconShow();
		}
		GUIPiece.Get<GUIPiece_Reward>().Show();
		SaveGameManager.Save();
	}
	
	public void SetTitleText(string term)
	{
		GUIUtils.SetTerm(titleLabel, term);
	}
	
	public void SetCloseButtonVisible(bool visible)
	{
		closeButtonObject.SetActive(visible);
	}
	
	/// <summary>
	/// Resets on hide, so the next showing starts with the close button visible and the reward
	/// sprite hidden until ShowRevive is called.
	/// </summary>
	protected override void OnHidden()
	{
		base.OnHidden();
		
		closeButtonObject.SetActive(true);
		reviveSprite.gameObject.SetActive(false);
	}

	public void OnAdverButtonClicked(GUIButton button)
	{
		//针对事件友盟的自定义分析的处理,用于展示视频广告统计
		if(GUIScreen.Get<GUIScreen_HubVersus>().IsOpen){
			Yodo1SDKManager.EventWithJson("CLICK_AD","PVP");
		}else if(GUIScreen.Get<GUIScreen_HubShop>().IsOpen){
			Yodo1SDKManager.EventWithJson("CLICK_AD","SHOP");
		}
		if(Yodo1SDKManager.HasAdVideo()){//true 如果广告缓存不为空，说明有广告缓存，否则无缓存广告 
			AudioListener.volume=0f;
			//判断是否有视频广告，有，则播放视频广告并添加回调；否则播放提示
			Yodo1SDKManager.ShowAdVideo(GUIPiece.Get<GUIPiece_HubScreenTitle>(),GUIPiece.Get<GUIPiece_HubScreenTitle>().CallbackVedioReward);
		}else{
			GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation( "NONE_VIDEO"));
			GUIPiece.Get<GUIPiece_Reward>().Show();
		}
	}
	protected override void Awake()
	{	
		base.Awake();
		reviveSprite.gameObject.SetActive(false);
	}
	/// <summary>
	/// The sprite appears only when the VideoAd_All online switch is on.
	/// </summary>
	public void ShowRevive()
	{	
		//友盟广告是否展示
		bool visible = UmengOnlineConfig.GetSwitchByKey("VideoAd_All");
		NGUITools.SetActive(reviveSprite.gameObject,visible);
	}
	public void SetRewardSprite(string spriteName)
	{
		reviveSprite.spriteName= spriteName;
	}
}
