/*
 * Fetches the hub's news and video feeds as JSON arrays from endpoint URLs in a configuration's
 * customValues and turns each element into HubItemData. Each feed is cached on a lazily created
 * singleton and reused until the current localization language code changes, after which the next
 * call fetches again. Both getters use LoadData for the request and ParseItem for each element.
 */
using FrimaEngine;
using I2.Loc;
using I2.Loc.SimpleJSON;
using System;
using System.Linq;
using UnityEngine;

public class HubData {
    private static HubData instance;

    /// <summary>
    /// Language code the cached news was fetched for; with no items cached at the start, the first
    /// call always fetches.
    /// </summary>
    private string m_NewsLanguage = string.Empty;

    private string m_VideosLanguage = string.Empty;

    private HubItemData[] m_NewsItems;

    private HubItemData[] m_VideoItems;

    public static HubData Instance {
        get {
            if (instance == null) {
                instance = new HubData();
            }
            return instance;
        }
    }

    public void GetNewsItems(bool aForceReload, Action<EAsyncResult, HubItemData[]> aResponseHandler) {
        EAsyncResult arg = EAsyncResult.SUCCESS;
        bool flag = false;
        // The language is recorded before the fetch, so a failed fetch leaves m_NewsItems null and
        // the next call retries even though the language now matches.
        if (m_NewsLanguage != LocalizationManager.CurrentLanguageCode) {
            flag = true;
            m_NewsLanguage = LocalizationManager.CurrentLanguageCode;
        }
        if (m_NewsItems != null && !flag) {
            if (aResponseHandler != null) {
                aResponseHandler(arg, m_NewsItems);
            }
            return;
        }
        LegoIdManager.Configuration config = MonoSingleton<LegoIdManager>.Instance.Config;
        if (config.customValues.newsfeedendpoint != null) {
            LegoIdManager.Configuration config2 = MonoSingleton<LegoIdManager>.Instance.Config;
            // The callback clears the cache first, so any failure leaves nothing cached. Unlike
            // the cache-hit and no-endpoint paths, the handler here is called without a null
            // check.
            LoadData(config2.customValues.newsfeedendpoint, null, delegate (EAsyncResult dataResult, string dataResponse) {
                m_NewsItems = null;
                if (dataResult == EAsyncResult.SUCCESS) {
                    dataResult = EAsyncResult.ERROR;
                    JSONNode jSONNode = JSON.Parse(dataResponse);
                    if (jSONNode != null) {
                        // Each element goes through ParseItem, so elements that are not JSON
                        // objects become null slots.
                        m_NewsItems = Array.ConvertAll(jSONNode.AsArray.Cast<JSONNode>().ToArray(), (JSONNode e) => ParseItem(e));
                        dataResult = EAsyncResult.SUCCESS;
                    }
                }
                aResponseHandler(dataResult, m_NewsItems);
            });
        } else {
            // With no endpoint configured nothing is requested, and the caller gets ERROR with
            // null items.
            arg = EAsyncResult.ERROR;
            if (aResponseHandler != null) {
                aResponseHandler(arg, null);
            }
        }
    }

    /// <summary>
    /// Follows the same caching and fetch flow as GetNewsItems, with its own language code and
    /// cache, so the two feeds refresh independently.
    /// </summary>
    public void GetVideoItems(bool aForceReload, Action<EAsyncResult, HubItemData[]> aResponseHandler) {
        EAsyncResult arg = EAsyncResult.SUCCESS;
        bool flag = false;
        if (m_VideosLanguage != LocalizationManager.CurrentLanguageCode) {
            flag = true;
            m_VideosLanguage = LocalizationManager.CurrentLanguageCode;
        }
        if (m_VideoItems != null && !flag) {
            if (aResponseHandler != null) {
                aResponseHandler(arg, m_VideoItems);
            }
            return;
        }
        LegoIdManager.Configuration config = MonoSingleton<LegoIdManager>.Instance.Config;
        if (config.customValues.videofeedendpoint != null) {
            LegoIdManager.Configuration config2 = MonoSingleton<LegoIdManager>.Instance.Config;
            LoadData(config2.customValues.videofeedendpoint, null, delegate (EAsyncResult dataResult, string dataResponse) {
                m_VideoItems = null;
                if (dataResult == EAsyncResult.SUCCESS) {
                    dataResult = EAsyncResult.ERROR;
                    JSONNode jSONNode = JSON.Parse(dataResponse);
                    if (jSONNode != null) {
                        m_VideoItems = Array.ConvertAll(jSONNode.AsArray.Cast<JSONNode>().ToArray(), (JSONNode e) => ParseItem(e));
                        dataResult = EAsyncResult.SUCCESS;
                    }
                }
                aResponseHandler(dataResult, m_VideoItems);
            });
        } else {
            arg = EAsyncResult.ERROR;
            if (aResponseHandler != null) {
                aResponseHandler(arg, null);
            }
        }
    }

    /// <summary>
    /// Content-Type goes into the form as an ordinary field, not a request header; both getters
    /// pass no form, so nothing is added.
    /// </summary>
    private void LoadData(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string> aResponseHandler = null) {
        if (aFormData != null) {
            aFormData.AddField("Content-Type", "application/json");
        }
        MonoSingleton<WebRequestManager>.Instance.Request(aUrl, aFormData, aResponseHandler, false);
    }

    /// <summary>
    /// Returns null for a non-object node. Image and video URLs are read only when their parent
    /// nodes exist: PrimaryImage.Url for the image, and Media.AdaptiveUrl for the video with
    /// Media.Url kept as the fallback.
    /// </summary>
    private HubItemData ParseItem(JSONNode aJSON) {
        HubItemData hubItemData = null;
        if (aJSON.AsObject != null) {
            hubItemData = new HubItemData();
            hubItemData.m_Title = aJSON["Title"];
            hubItemData.m_Text = aJSON["Text"];
            JSONNode jSONNode = aJSON["PrimaryImage"];
            if (jSONNode != null) {
                hubItemData.m_ImageUrl = jSONNode["Url"];
            }
            JSONNode jSONNode2 = aJSON["Media"];
            if (jSONNode2 != null) {
                hubItemData.m_VideoUrl = jSONNode2["AdaptiveUrl"];
                hubItemData.m_VideoFallbackUrl = jSONNode2["Url"];
            }
        }
        return hubItemData;
    }
}
