/*
 * Static helpers for UI and save code: they build a leaderboard ID from a mission ID, scale 0–255
 * colour channels to Unity's 0–1 Color, open the shared tip popup, resolve the player's avatar
 * icon, check whether a calendar day has passed since the stored quit time, wrap text in NGUI
 * colour markup, read a file's bytes through WWW, and match a regex against a joined word list.
 * The avatar lookup also writes a default avatar back to OnlineManager when the stored key matches
 * no item.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

public class GameTools 
{
	/// <summary>
	/// Returns null for null or empty input; otherwise "m3", for example, gives
	/// "KT_leaderboard_m3".
	/// </summary>
	public static string GetKTLeaderBoardID(string missionID)
	{
		if(!string.IsNullOrEmpty(missionID))
		{
			return "KT_leaderboard_" + missionID;	
		}
		return null;
	}
	
	public static Color GetColor(float r, float g , float b)
	{
		Color color = GetColor(r,g,b,255);
		return color;
	}
	
	/// <summary>
	/// Divides each channel by 255, so GetColor(255, 128, 0) yields about (1, 0.502, 0, 1); the
	/// three-argument overload passes 255, which gives full alpha.
	/// </summary>
	public static Color GetColor(float r, float g , float b, float a)
	{
		Color c = new Color();
		c.r = r / 255.0f;
		c.g = g / 255.0f;
		c.b = b / 255.0f;
		c.a = a / 255.0f;
		return c;
	}
	
	public static void PopWindows(string title, string des , GUIPiece_Tip.delegateDo CallSure = null)
	{
		PopWindows(title,des,CallSure,null , GUIPiece_Tip.ETipType.singleButton);
	}
	
	/// <summary>
	/// Shows the tip piece before filling in its text, buttons and callbacks; if GUIPiece.Get
	/// returns null, nothing is shown and neither callback ever runs.
	/// </summary>
	public static void PopWindows(string title, string des , GUIPiece_Tip.delegateDo CallSure,GUIPiece_Tip.delegateDo CallCancel , GUIPiece_Tip.ETipType type = GUIPiece_Tip.ETipType.singleButton)
	{
		GUIPiece_Tip box = GUIPiece.Get<GUIPiece_Tip>();
		if(box != null)
		{
			box.Show();
			box.ShowTip(title , des, CallSure , CallCancel , type);
		}
	}
	
	public static string GetAvatarIconName()
	{
		Item item = GetplayerAvatarItem();
		if( item )
		{
			return item.iconName;
		}
		return null;
	}
	
    /// <summary>
    /// Searches the avatar set linearly by name; when no item matches, the set's default item is
    /// used and its name is stored as the player's avatar, so later calls find it on the first
    /// pass.
    /// </summary>
    private static Item GetplayerAvatarItem()
    {	
		string avatarKey = OnlineManager.Instance.PlayerAvatar;
		Item curItem = null;
		ItemSet avatarItemSet = ItemManager.Instance.GetItemSet("avatar", "IOS");
		foreach(Item item in avatarItemSet.items)
		{
			if(item.name == avatarKey)
			{
				curItem = item;
				break;
			}
		}
		if(!curItem)
		{
			//init
			curItem = avatarItemSet.items[avatarItemSet.defaultIndex];
			avatarKey = curItem.name;
			OnlineManager.Instance.PlayerAvatar = avatarKey;
		}
		return curItem;
    }
	
	/// <summary>
	/// True when no quit time is saved, or when today's date is later than the saved one; only
	/// dates are compared, so 23:59 yesterday against 00:01 today counts as a new day. The string
	/// is parsed with the current culture, the same culture as the DateTime.Now.ToString() that
	/// GiftBag uses to store it.
	/// </summary>
	public static bool IsPassDay()
	{
		if(string.IsNullOrEmpty(SaveGameManager.QuitGameTime))
			return true;
		DateTime old = Convert.ToDateTime(SaveGameManager.QuitGameTime);
		return DateTime.Now.Date > old.Date;
	}
	
	/// <summary>
	/// Wraps the text in NGUI colour markup, for example ("Hi", "ff0000") gives "[ff0000]Hi[-]".
	/// </summary>
	public static string SetEncodeColor(string param , string encodeColor)
	{
		return "[" + encodeColor + "]" + param + "[-]";
	}
	public static string SetEncodeColor(string param , Color color)
	{
		string encodeColor = NGUIText.EncodeColor(color);
		return SetEncodeColor(param , encodeColor);
	}
	
    public static byte[] ReadFile(string filename, out long file_size)
    {
        WWW www = new WWW(@filename);
        while (!www.isDone)
            continue;
        file_size = www.size;

        return www.bytes;
    }

    /// <summary>
    /// Decodes the first fSize bytes as UTF-8 after casting fSize to int.
    /// </summary>
    public static string GetStringByByte(byte[] buffer, long fSize)
    {
        return System.Text.Encoding.UTF8.GetString(buffer, 0, (int)fSize);
    }
	
	 /// <summary>
	 /// Adds each non-blank line of sbMod followed by '|' and matches msg, used as the pattern,
	 /// against the result; lines "ab" and "cd" give the text "ab|cd|".
	 /// </summary>
	 public static bool RegixName(string msg, string sbMod)
    {
        string str = string.Empty;
		string[] words = sbMod.Split('\n');
		foreach (string word in words) {
			if (word.Trim().Length > 0) {
				str = str + word + "|";
			}
		}
		str.Remove(str.Length - 1, 1);
        Regex re=new Regex(msg);
        if(re.IsMatch(str))
        {
            return true;
        }
        else
        {
            return false;
        }

    }
}
