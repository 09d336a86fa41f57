// Stands in for KTPlay's account manager and user: nobody signs in to the stand-in, so there is no current account.
public class KTUser
{
	public string userId;
}

public static class KTAccountManager
{
	static KTUser s_currentAccount;

	public static bool IsLoggedIn()
	{
		return s_currentAccount != null;
	}

	public static KTUser CurrentAccount()
	{
		return s_currentAccount;
	}
}
