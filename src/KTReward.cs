/*
 * Grants rewards from a JSON list passed as a message: each entry's award count and type go to
 * SaveGameManager as coins, tokens or a named reward item, and Awake records the component in
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class KTReward : MonoBehaviour {

	public static KTReward instance;
	
	void Awake(){
		instance = this;
	}

	public void CallbackKTReward(string msg){
		List<object> rewardsList = Prime31.JsonExtensions.listFromJson(msg);

		foreach (Dictionary<string, object> item in rewardsList)
		{
			int awardNum = item["award"].GetHashCode();
			string type = item["type"].ToString();

			if (type.Equals("coins"))
			{
				SaveGameManager.AddCoins(awardNum, string.Empty);
			}
			else if (type.Equals("token"))
			{
				SaveGameManager.AddTokens(awardNum, string.Empty);
			}
			else
			{
				SaveGameManager.AddRewardItem(type, awardNum, string.Empty);
			}
		}	
	}
}
