/*
 * Holds an endpoint URL with its key/value parameters; FromJson reads them from JSON and FormData
 * turns them into a WWWForm.
 */
using FrimaEngine;
using I2.Loc.SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class HubEndpoint {
    public string m_EndpointUrl;
    public KeyValuePair<string, string>[] m_Params;

    /// <summary>
    /// Without a non-empty endpoint string the result has a null URL and null params. Params are
    /// read only when the params node is an array, and any entry whose read throws is skipped.
    /// </summary>
    public static HubEndpoint FromJson(JSONNode aJson) {
        HubEndpoint hubEndpoint = new HubEndpoint();
        string endpoint = (string)aJson["endpoint"];
        if (!string.IsNullOrEmpty(endpoint)) {
            hubEndpoint.m_EndpointUrl = endpoint;
            JSONNode jSONNode = aJson["params"];
            if (jSONNode != null) {
                JSONArray asArray = jSONNode.AsArray;
                if (asArray != null) {
                    int count = asArray.Count;
                    List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                    for (int i = 0; i < count; i++) {
                        try {
                            list.Add(new KeyValuePair<string, string>((string)asArray[i]["key"], (string)asArray[i]["value"]));
                        } catch { }
                    }
                    hubEndpoint.m_Params = list.ToArray();
                }
            }
        }
        return hubEndpoint;
    }

    public WWWForm FormData {
        get {
            // When the singleton's m_FakeUrl flag is set no form is built and null is returned;
            // otherwise each param becomes one form field in stored order, and null params give an
            // empty form.
            if (MonoSingleton<LegoIdManager>.Instance.m_FakeUrl) {
                return null;
            }
            WWWForm wWWForm = new WWWForm();
            KeyValuePair<string, string>[] @params = m_Params ?? new KeyValuePair<string, string>[0];
            KeyValuePair<string, string> keyValuePair;
            for (int i = 0; i < @params.Length; i++) {
                keyValuePair = @params[i];
                wWWForm.AddField(keyValuePair.Key, keyValuePair.Value);
            }
            return wWWForm;
        }
    }
}
