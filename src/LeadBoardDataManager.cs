/*
 * Turns a point score into a rounded-up percentage, capped at 99, using a lazily built singleton
 * table of eleven tiers parsed from colon-separated config strings.
 */
using System;
using System.Collections.Generic;

public class LeadBoardDataManager 
{

	private static LeadBoardDataManager _instance;
	private List<LeadBoardData> leadBoardData;
	private readonly string[] leadBoardConfig = new string[]{
		"100000:4000:0.25", //1-2
		"200000:6000:0.1667", //2-3
		"300000:8000:0.1250", //3-4
		"400000:12000:0.0909",//4-5
		"500000:16000:0.0667",//5-6
		"600000:20000:0.05",  //6-7
		"700000:25000:0.04",  //7-8
		"800000:31000:0.0323",//8-9
		"900000:38000:0.0263",//9-10
		"1000000:45000:0.022",//10-11
		"999999999:100000:0.01",//11-infinity
	};
	
	public static LeadBoardDataManager instance {
		get {
			if( _instance == null )
			{
				_instance = new LeadBoardDataManager();
			}
			return _instance;
		}
	}

	public void LoadConfig()
	{
		leadBoardData = new List<LeadBoardData>();
		for (var i = 0; i < leadBoardConfig.Length; i++) {
			string[] config = leadBoardConfig[i].Split(':');
			LeadBoardData d = new LeadBoardData(float.Parse(config[0]),float.Parse(config[1]),Double.Parse(config[2]));
			leadBoardData.Add(d);
		} 
	}

	public double GetPercentage(int point)
	{
		if(leadBoardData == null)
		{
			LoadConfig();
		}
		// Each full 100000 points adds 100000 / Dif for its tier, and the remainder is divided by
		// the next tier's Dif; for 250000 points, tiers 0 and 1 each add a full share and 50000
		// goes over tier 2's Dif.
		int count = point / 100000;
		double percentage = 0;
		for (int i = 0; i < count ; i++) {
			if(i == leadBoardData.Count)
				break;
			point -= 100000;
			percentage += (100000f / leadBoardData[i].Dif);
		}
		// Scores past the table's last tier use that last tier for the remainder instead of
		// indexing out of range.
		if(count >= leadBoardData.Count )
			count = leadBoardData.Count - 1;
		percentage += (point / leadBoardData[count].Dif);
		percentage = percentage > 99 ? 99 : percentage;
		return Math.Ceiling(percentage);
	}
}
