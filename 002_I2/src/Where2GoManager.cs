/*
 * Resolves the asset server URL with a coroutine that asks a routing service about the current
 * game version. A good reply is parsed and cached to a local JSON file. When the request fails or
 * the service is disabled, the cached file is used instead, and if there is no cached file the
 * built-in default stays. The outcome is announced through OnWhere2GoCompleted. Game and identity
 * server URLs are set separately from a configuration.
 */
using UnityEngine;
using System.Collections;
using System;
using I2.Loc;
using I2.Loc.SimpleJSON;
using System.Collections.Generic;
using System.IO;
using FrimaEngine;

public class Where2GoManager : FrimaEngine.MonoSingleton<Where2GoManager>
{
	public bool m_EnableWhere2GoService;

	const string WHERE_2_GO_SERVICE_URL= "https://routing.example/whereto?build=";

    HostInfo m_HostInfo;
    bool m_ErrorPopupClosed = false;

	string m_AssetServerURL = "http://assets.example/live/1.0.0";

	string m_GameServerURL = "http://gameserver.example";

	string m_LegoIdServerURL = "http://identity.example";

	public string AssetServerURL { get { return m_AssetServerURL; } }

	public string GameServerURL { get { return m_GameServerURL; } }

	public string LegoIdServerURL{ get { return m_LegoIdServerURL; } }

	/// <summary>
	/// CacheWhere2GoData writes this file and LoadWhere2GoCachedFile reads it back when the service
	/// can't be used.
	/// </summary>
	string m_Where2GoLocalPath = Application.persistentDataPath + "/Resources/Configs/where2go.json";

    bool m_IsAssetServerUrlGet = false;
    public bool IsAssetServerGet { get { return m_IsAssetServerUrlGet; } }

    /// <summary>
    /// Raised with the value of m_IsAssetServerUrlGet, which the default fallback also sets to true
    /// even when no host was loaded.
    /// </summary>
    public event System.Action<bool> OnWhere2GoCompleted;

    #region Init
    protected override void Init()
    {
    }
    #endregion // Init

    public void LoadWhere2GoData()
    {
        // The fetch spans several frames, so callers get its outcome from OnWhere2GoCompleted
        // rather than from this method.
        StartCoroutine(FetchWhereToGo());
    }

    IEnumerator FetchWhereToGo()
    {
		MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_Where2GoTransaction);
		bool success = false;

        // Although this is written as a retry loop, every pass ends with success set to true by
        // the default fallback below, so the body runs once.
        while (!success)
		{   
			if (m_EnableWhere2GoService)
			{
				WWW request = new WWW(WHERE_2_GO_SERVICE_URL + ApplicationManager.Instance.GameVersion);
                Debug.Log("Getting where 2 go:" + request.url);
                yield return request;

                // Only the request's error field is checked here; the body is not parsed until
                // LoadHostInfo.
                success = ValidateWhere2GoResponse(request);
                if (success)
                {
                    LoadHostInfo(request.text);
                    CacheWhere2GoData(request.bytes);

                    MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_Where2GoTransaction+"Load from the service");
                }

				// Dispose comes after the text and bytes have already been read.
				request.Dispose();                
            }

            if (!success)
            {                
                // Reached when the service is disabled or its request failed.
                if (File.Exists(m_Where2GoLocalPath))
				{
					success = LoadWhere2GoCachedFile();
					MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_Where2GoTransaction+"Try to load local data");
                }
            }

            if (success)
			{
				// m_HostInfo holds whatever LoadHostInfo last parsed, whether it came from the
				// service reply or the cached file.
				m_AssetServerURL = m_HostInfo.m_Host;
				MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_Where2GoTransaction);
            }

            // Assign the default one when the content distribution network service fails. 
            if (!success)
            {
                // m_AssetServerURL keeps its initial default value on this path.
                success = true;
                Debug.Log("Default Where2Go fallback: " + m_AssetServerURL);
            }

            m_IsAssetServerUrlGet = success;
            if (OnWhere2GoCompleted != null)
                OnWhere2GoCompleted(success);
        }
    }

    void OnErrorPopupClosed()
    {
        m_ErrorPopupClosed = true;
    }

    /// <summary>
    /// Reports success as soon as the file has been read; it does not check that the JSON contains
    /// a host.
    /// </summary>
    bool LoadWhere2GoCachedFile()
    {
        bool success = false;
        if (File.Exists(m_Where2GoLocalPath))
        {
            string HostInfoJson = File.ReadAllText(m_Where2GoLocalPath);
            LoadHostInfo(HostInfoJson);
            success = true;
        }
        return success;
    }

    bool ValidateWhere2GoResponse(WWW aRequest)
    {
        bool success = true;
        if (!string.IsNullOrEmpty(aRequest.error))
        {
            Debug.LogError("Unable to reach Where2Go service: " + WHERE_2_GO_SERVICE_URL + " Default values will be used.");
            success = false;
        }
        return success;
    }

    void LoadHostInfo(string aHostInfoJSONText)
    {

        JSONNode HostInfo = JSON.Parse(aHostInfoJSONText);
        m_HostInfo = new HostInfo();
        m_HostInfo.Init(HostInfo);
    }

    /// <summary>
    /// Replaces the cached copy with the raw response bytes, which are the same content
    /// LoadHostInfo has just parsed.
    /// </summary>
    void CacheWhere2GoData(byte[] aFileContent)
    {
        if (File.Exists(m_Where2GoLocalPath))
            File.Delete(m_Where2GoLocalPath);

        File.WriteAllBytes(m_Where2GoLocalPath, aFileContent);
    }

	/// <summary>
	/// Independent of the fetch: it neither waits for OnWhere2GoCompleted nor raises it.
	/// </summary>
	public void UpdateGameServerAndLegoIdServerUrlFromConfig(ApplicationManager.Configuration aConfiguration)
	{
		m_GameServerURL = aConfiguration.m_GameServerURL;
		m_LegoIdServerURL = aConfiguration.m_LegoIdServerURL;
	}

    #region Structs

    /// <summary>
    /// Holds the single value read from the routing JSON, its "host" entry, which becomes the asset
    /// server URL.
    /// </summary>
    struct HostInfo
    {
        public string m_Host;

        public void Init(JSONNode aJsonObject)
        {
            m_Host = (string)aJsonObject["host"];
        }
    }

    #endregion
}
