/*
 * Singleton that runs HTTP requests through Unity's WWW as coroutines and reports each outcome,
 * with the response text, to an optional callback. One Request overload sends raw bytes with
 * headers; the other sends a WWWForm or a plain GET. Either can append a cache-busting query
 * parameter that is built once in Init.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using HTTP = BestHTTP;

internal class WebRequestManager : FrimaEngine.MonoSingleton<WebRequestManager>
{
    const string CACHE_INVALIDATION_PARAM = "?v=";
    string m_CacheInvalidationParam;

    public string CacheInvalidationParam { get { return m_CacheInvalidationParam; } }

    protected override void Init()
    {
        DateTime unbiasedTime = UnbiasedTime.Instance.UtcNow();
        // The parameter is "?v=" followed by DateTime.ToBinary of the unbiased UTC time. It is
        // fixed for the instance's lifetime, so every request after one Init shares the same
        // value.
        m_CacheInvalidationParam = CACHE_INVALIDATION_PARAM + unbiasedTime.ToBinary().ToString();
    }

    public void Request(string aUrl, Dictionary<string, string> aHeaders = null, byte[] aPostData = null,
                        Action<EAsyncResult, string> aResponseHandler = null, bool aUseCacheInvalidation = false)
    {
        // Only URLs without a query string get the parameter; a URL that already contains '?' is
        // sent unchanged.
        if (aUseCacheInvalidation && aUrl.IndexOf("?") == -1)
            aUrl += m_CacheInvalidationParam;

        StartCoroutine(ExecuteRequest(aUrl, aHeaders, aPostData, aResponseHandler));
    }

    public void Request(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string> aResponseHandler = null, bool aUseCacheInvalidation = false)
    {
        if (aUseCacheInvalidation && aUrl.IndexOf("?") == -1)
            aUrl += m_CacheInvalidationParam;

        StartCoroutine(ExecuteRequest(aUrl, aFormData, aResponseHandler));
    }

    IEnumerator ExecuteRequest(string aUrl, Dictionary<string, string> aHeaders, byte[] aPostData = null, 
                               Action<EAsyncResult, string> aResponseHandler = null )
    {
        EAsyncResult requestResult = EAsyncResult.SUCCESS;
        WWW request = new WWW(aUrl, aPostData, aHeaders);

        yield return request;
        if (!string.IsNullOrEmpty(request.error))
        {
            requestResult = EAsyncResult.ERROR;
            
            // Only header names are logged, not their values.
            Debug.LogError("WebRequestManager::ExecuteRequest: error: " + request.error + " aUrl: " + aUrl + " request.text: " + request.text);
            if (aHeaders != null)
            {
                foreach (KeyValuePair<string, string> keyPair in aHeaders)
                {
                    Debug.LogError("aHeaders: " + keyPair.Key);
                }
            }
            
        }

        // The handler also runs on failure, receiving ERROR together with whatever text the
        // request returned; the request is disposed after the handler returns.
        if (aResponseHandler != null)
            aResponseHandler(requestResult, request.text);
        request.Dispose();
    }

    IEnumerator ExecuteRequest(string aUrl, WWWForm aFormData = null, Action<EAsyncResult, string> aResponseHandler = null)
    {
        EAsyncResult requestResult = EAsyncResult.SUCCESS;

        WWW request;
        // A form makes this a POST; without one the request is a GET.
        if (aFormData != null)
            request = new WWW(aUrl, aFormData);
        else
            request = new WWW(aUrl);

        yield return request;
        if (!string.IsNullOrEmpty(request.error))
            requestResult = EAsyncResult.ERROR;

        if (aResponseHandler != null)
            aResponseHandler(requestResult, request.text);
        request.Dispose();
    }
}
