// Stands in for the KTPlay community SDK's callback types: the native side's event messages and their parameters.
using System.Collections;
using System.Collections.Generic;

namespace KTPlay
{
	public delegate void Callback(string param);

	public class KTPlayRewardsItem
	{
		public string name;
		public long value;
	}

	// An event message from the SDK, a JSON object: {"event": n, "error": "...", "rewards": [{"name": "...", "value": n}]}
	public class KTPlayCallbackParams
	{
		public enum KTPlayEvent
		{
			KTPlayEventResultLogin,
			KTPlayEventResultPostGame,
			KTPlayEventResultRewards,
			KTPlayEventResultPlayerInfoChanged,
			KTPlayEventResultError,
			KTPlayEventResultDeeplink
		}

		public KTPlayEvent KTPlayEventResult;
		public KTError playError;
		public ArrayList rewards = new ArrayList();

		public KTPlayCallbackParams(string param)
		{
			Hashtable message = param.hashtableFromJson() ?? new Hashtable();
			if (message["event"] is double)
				KTPlayEventResult = (KTPlayEvent)(int)(double)message["event"];
			if (message["error"] is string)
				playError = new KTError { description = (string)message["error"] };
			if (message["rewards"] is ArrayList)
			{
				foreach (Hashtable item in (ArrayList)message["rewards"])
					rewards.Add(new KTPlayRewardsItem { name = item["name"] as string, value = (long)(double)item["value"] });
			}
		}
	}
}

// What went wrong in a KTPlay request
public class KTError
{
	public string description;
}
