// Stand-in for the account sign-in SDK (LEGOSDKFacade, LEGOSDKLegalLanguages): a local account, no native windows.
// Like the native SDK, it answers with Unity messages (SendMessage) to the receiver object, one frame later, on the player loop:
// the GameObject named CALLBACK_OBJECT_NAME ("LegoIdManager"), else the GameObject holding a component of that type name.
// Messages: OnSetupComplete / OnSetupFail, OnCurrentUserSet(json) / OnCurrentUserFailed(error), OnGetRequestUpdate(body) /
// OnGetRequestFailed(error) (a real HTTP GET; the session is the signed-in user, sent as the query value "user"), DoOnLoggedOut / OnLoggedOutFailed. Legal pages open nothing.
// Stand-in entry point (a test calls it): LEGOSDKFacade.Instance.StandInSignIn(string aUserName) signs a user in
// (no one is signed in at first) and reports the new current user once the SDK is set up.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum LEGOSDKLegalLanguages
{
	LEGO_enUS, LEGO_enGB, LEGO_deDE, LEGO_esES, LEGO_nlNL, LEGO_jaJP, LEGO_koKR, LEGO_frFR, LEGO_daDK, LEGO_fiFI,
	LEGO_svSE, LEGO_nbNO, LEGO_zhCN, LEGO_csCZ, LEGO_huHU, LEGO_itIT, LEGO_plPL, LEGO_ruRU, LEGO_esAR
}

public class LEGOSDKFacade : MonoBehaviour
{
	private const string CALLBACK_OBJECT_NAME = "LegoIdManager";

	private static LEGOSDKFacade mInstance;
	private static readonly HttpClient mClient = new HttpClient();
	private readonly ConcurrentQueue<string[]> mMessages = new ConcurrentQueue<string[]>();
	private bool mIsSetUp;

	private string mSignedInUserName;

	public static LEGOSDKFacade Instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("LEGOSDKFacade");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<LEGOSDKFacade>();
			}
			return mInstance;
		}
	}

	#region SDK calls
	public void SetUpConfigurationURLAndExperience(string aExperience, string aConfigurationURL)
	{
		mIsSetUp = !string.IsNullOrEmpty(aExperience) && !string.IsNullOrEmpty(aConfigurationURL);
		Send(mIsSetUp ? "OnSetupComplete" : "OnSetupFail", null);
	}

	public void GetCurrentUser()
	{
		if (mIsSetUp)
			Send("OnCurrentUserSet", CurrentUserJson());
		else
			Send("OnCurrentUserFailed", "The SDK is not set up.");
	}

	public void GetRequest(string aURL, string aContentType)
	{
		if (mSignedInUserName == null)
		{
			Send("OnGetRequestFailed", "No user is signed in.");
			return;
		}
		string url = aURL + (aURL.Contains("?") ? "&" : "?") + "user=" + Uri.EscapeDataString(mSignedInUserName);
		Task.Run(async () =>
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
				request.Headers.TryAddWithoutValidation("Accept", aContentType);
				using (HttpResponseMessage reply = await mClient.SendAsync(request))
				{
					string body = await reply.Content.ReadAsStringAsync();
					if (reply.IsSuccessStatusCode)
						Send("OnGetRequestUpdate", body);
					else
						Send("OnGetRequestFailed", (int)reply.StatusCode + " " + reply.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				Send("OnGetRequestFailed", e.Message);
			}
		});
	}

	public void LogOutUser()
	{
		if (mSignedInUserName == null)
		{
			Send("OnLoggedOutFailed", null);
			return;
		}
		mSignedInUserName = null;
		Send("DoOnLoggedOut", null);
	}

	public void PresentPrivacyPolicy(LEGOSDKLegalLanguages aLanguage) { }
	public void PresentCookiePolicy(LEGOSDKLegalLanguages aLanguage) { }
	public void PresentTermsOfUseInLEGOApps(LEGOSDKLegalLanguages aLanguage) { }
	#endregion

	#region Stand-in entry points
	public void StandInSignIn(string aUserName)
	{
		mSignedInUserName = aUserName;
		if (mIsSetUp)
			Send("OnCurrentUserSet", CurrentUserJson());
	}
	#endregion

	private string CurrentUserJson()
	{
		bool signedIn = mSignedInUserName != null;
		return "{\"Success\":true,\"Data\":{\"UserName\":" + System.Text.Json.JsonSerializer.Serialize(signedIn ? mSignedInUserName : string.Empty)
			+ ",\"Authenticated\":" + (signedIn ? "true" : "false") + ",\"NeedToActivate\":false,\"IsChild\":false,\"Age\":0}}";
	}

	private void Send(string aMethod, string aArgument)
	{
		mMessages.Enqueue(new[] { aMethod, aArgument });
	}

	void Update()
	{
		string[] message;
		while (mMessages.TryPeek(out message))
		{
			GameObject receiver = FindReceiver();
			if (receiver == null)
				return;
			mMessages.TryDequeue(out message);
			if (message[1] == null)
				receiver.SendMessage(message[0], SendMessageOptions.DontRequireReceiver);
			else
				receiver.SendMessage(message[0], message[1], SendMessageOptions.DontRequireReceiver);
		}
	}

	private static GameObject FindReceiver()
	{
		GameObject go = GameObject.Find(CALLBACK_OBJECT_NAME);
		if (go != null)
			return go;
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
		{
			if (behaviour.GetType().Name == CALLBACK_OBJECT_NAME)
				return behaviour.gameObject;
		}
		return null;
	}
}
