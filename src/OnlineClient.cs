using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Sends GET and POST requests to the game server at the URL given by the ONLINE_SERVER_URL
/// environment variable. Requests run off the main thread; the next Update waits for them and hands
/// their results to the callers, so game code stays single-threaded and a run repeats exactly
/// whatever the network's speed.
/// </summary>
public class OnlineClient : Singleton<OnlineClient>
{
	public enum Result
	{
		Success,
		OK = Success,
		Unknown,
		InProgress,
		Aborted,
		// Transport
		DNSError,
		CouldNotConnect,
		SendError,
		ReceiveError,
		RequestCanceled,
		WebClientPending,
		OtherWebException,
		// Server
		ServerError,
		ServerBlocked,
		Maintenance,
		UnexpectedResponse,
		GameCodeException,
		GameUpdateRequiredForLogin,
		GameUpdateRequiredForScores,
		NotLoggedIn,
		ValidationFailed,
		AlreadyExists,
		NoEffect,
		DataConflict,
		DataUnavailable,
		PlayerNotFound,
		EventNotFound,
		LeaderboardNotFound,
		LeaderboardClosed,
		// Accounts
		AccountNotFound,
		AccountBlocked,
		AccountLogInAgain,
		AccountUpdateSSO,
		AccountNoPermission,
		AccountAuthoriseApp,
		ResolveLinkConflict
	}

	// A request on its way, then its outcome waiting for the main thread
	class Request
	{
		public string cacheUrl;
		public Action<Result, object, Dictionary<string, string>> callback;
		public Result result;
		public object obj;
		public Dictionary<string, string> headers;
		public TimeSpan maxAge;
		public DateTime expiry;
	}

	const string DefaultServerUrl = "http://127.0.0.1:8080/";

	static readonly HttpClient s_http = new HttpClient();
	// read at each request, so a later start in the same process may name another server
	static Uri s_serverUri { get { return new Uri(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ONLINE_SERVER_URL")) ? DefaultServerUrl : Environment.GetEnvironmentVariable("ONLINE_SERVER_URL")); } }

	Dictionary<string, Request> m_cache = new Dictionary<string, Request>();
	List<Request> m_finished = new List<Request>();
	List<Task> m_sending = new List<Task>();

	// Security data sent with the login, from the ONLINE_SERVER_SEC environment variable
	public static string ServerSecData
	{
		get { return Environment.GetEnvironmentVariable("ONLINE_SERVER_SEC"); }
	}

	// The localisation term that explains a result to the player
	public static string GetDisplayErrorMessage(Result result)
	{
		return "ONLINE_ERROR_" + result.ToString().ToUpperInvariant();
	}

	/// <summary>
	/// A GET the server allowed to cache is answered from the cache until it expires or
	/// ClearCacheUrl drops it.
	/// </summary>
	public void Get(string url, Action<Result, object, Dictionary<string, string>> callback)
	{
		Request cached;
		if (m_cache.TryGetValue(url, out cached) && cached.expiry > DateTime.UtcNow)
		{
			lock (m_finished)
			{
				m_finished.Add(new Request() { callback = callback, result = cached.result, obj = cached.obj, headers = cached.headers });
			}
			return;
		}
		Send(new HttpRequestMessage(HttpMethod.Get, new Uri(s_serverUri, url)), new Request() { cacheUrl = url, callback = callback });
	}

	// Posts the data as a JSON object
	public void Post(string url, Hashtable postData, Action<Result, object, Dictionary<string, string>> callback)
	{
		HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, new Uri(s_serverUri, url));
		message.Content = new StringContent(postData.toJson(), Encoding.UTF8, "application/json");
		Send(message, new Request() { callback = callback });
	}

	public void ClearCacheUrl(string url)
	{
		m_cache.Remove(url);
	}

	void Send(HttpRequestMessage message, Request request)
	{
		m_sending.Add(Task.Run(async () =>
		{
			try
			{
				using (HttpResponseMessage response = await s_http.SendAsync(message))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					request.headers = new Dictionary<string, string>();
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
						request.headers[header.Key.ToLowerInvariant()] = string.Join(",", header.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
						request.headers[header.Key.ToLowerInvariant()] = string.Join(",", header.Value);
					if (response.Headers.CacheControl != null && response.Headers.CacheControl.MaxAge.HasValue)
						request.maxAge = response.Headers.CacheControl.MaxAge.Value;

					// JSON replies arrive as Hashtable or ArrayList, anything else as raw bytes.
					string mediaType = response.Content.Headers.ContentType != null ? response.Content.Headers.ContentType.MediaType : string.Empty;
					request.obj = mediaType == "application/json" ? DecodeJson(Encoding.UTF8.GetString(body)) : body;
					request.result = response.IsSuccessStatusCode ? Result.Success : ResultFromError(response.StatusCode, request.obj as Hashtable);
				}
			}
			catch (HttpRequestException e)
			{
				request.result = ResultFromException(e);
			}
			catch (TaskCanceledException)
			{
				request.result = Result.RequestCanceled;
			}
			catch (Exception)
			{
				request.result = Result.UnexpectedResponse;
			}
			lock (m_finished)
			{
				m_finished.Add(request);
			}
		}));
	}

	static object DecodeJson(string json)
	{
		return json.TrimStart().StartsWith("[") ? (object)json.arrayListFromJson() : json.hashtableFromJson();
	}

	// The server names the result in an "error" field; otherwise the status code tells it.
	static Result ResultFromError(HttpStatusCode status, Hashtable data)
	{
		Result result;
		if (data != null && Enum.TryParse(HashtableUtils.GetString(data, "error"), true, out result))
			return result;
		switch (status)
		{
			case HttpStatusCode.Unauthorized: return Result.NotLoggedIn;
			case HttpStatusCode.Forbidden: return Result.ServerBlocked;
			case HttpStatusCode.NotFound: return Result.DataUnavailable;
			case HttpStatusCode.Conflict: return Result.DataConflict;
			case HttpStatusCode.UpgradeRequired: return Result.GameUpdateRequiredForLogin;
			case HttpStatusCode.ServiceUnavailable: return Result.Maintenance;
		}
		return (int)status >= 500 ? Result.ServerError : Result.UnexpectedResponse;
	}

	static Result ResultFromException(HttpRequestException e)
	{
		switch (e.HttpRequestError)
		{
			case HttpRequestError.NameResolutionError: return Result.DNSError;
			case HttpRequestError.ConnectionError: return Result.CouldNotConnect;
			case HttpRequestError.ResponseEnded:
			case HttpRequestError.InvalidResponse: return Result.ReceiveError;
		}
		return Result.OtherWebException;
	}

	void Update()
	{
		Task.WaitAll(m_sending.ToArray());
		m_sending.Clear();
		List<Request> finished;
		lock (m_finished)
		{
			if (m_finished.Count == 0)
				return;
			finished = new List<Request>(m_finished);
			m_finished.Clear();
		}

		foreach (Request request in finished)
		{
			if (request.cacheUrl != null && request.result == Result.Success && request.maxAge > TimeSpan.Zero)
			{
				request.expiry = DateTime.UtcNow + request.maxAge;
				m_cache[request.cacheUrl] = request;
			}
			request.callback(request.result, request.obj, request.headers);
		}
	}
}
