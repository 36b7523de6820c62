/*
 * Wraps the game server's save, server-time, leaderboard and leaderboard-reset resources behind
 * callback methods on a lazily created singleton. Each public method builds its request through
 * RequestResource, which joins the server base URL, the resource path and an optional query, and
 * attaches a Bearer token when one is given. The response callbacks parse the body as JSON and
 * turn the server's statusCode field into an EAsyncResult before handing typed values to the
 * caller. Leaderboard entries are read by ParseScore, which splits the power list on the same
 * comma that PostScore joins it with.
 */
using FrimaEngine;
using I2.Loc.SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class CloudServices {
    private static readonly string SAVE_RESOURCE = "save";
    private static readonly string TIME_RESOURCE = "time";
    private static readonly string SCORES_RESOURCE = "leaderboard";
    private static readonly string LEADERBOARD_RESET = "leaderboard/reset";
    private static readonly string AUTH_HEADER_KEY = "Authorization";
    /// <summary>
    /// The single comma is used both to join power IDs in PostScore and to split them again in
    /// ParseScore.
    /// </summary>
    private static readonly char[] STRING_SEPARATORS = new char[] { ',' };
    private static CloudServices instance;

    /// <summary>
    /// Created on first access and reused afterwards; the instance holds no per-request state, only
    /// the shared constants.
    /// </summary>
    public static CloudServices Instance {
        get {
            if (instance == null) {
                instance = new CloudServices();
            }
            return instance;
        }
    }

    public void GetTime(Action<EAsyncResult, DateTime> aResponseHandler) {
        RequestResource(TIME_RESOURCE, null, null, null, delegate (EAsyncResult result, string response) {
            DateTime value = DateTime.MinValue;
            // Reads demote a transport success to ERROR and restore SUCCESS only once the body
            // parses and passes the checks below, so a reachable but malformed reply still reports
            // failure.
            if (result == EAsyncResult.SUCCESS) {
                result = EAsyncResult.ERROR;
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt == 0) {
                        // The server time is taken as milliseconds since the Unix epoch in UTC,
                        // e.g. 86400000 gives one day after the epoch; on failure the caller gets
                        // DateTime.MinValue.
                        value = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds(jSONNode["time"].AsDouble);
                        result = EAsyncResult.SUCCESS;
                    }
                }
            }
            // The handler is invoked without a null check, so callers of GetTime,
            // GetWeeklyBossNextTime and GetSavegame must pass one.
            aResponseHandler(result, value);
        });
    }

    public void GetWeeklyBossNextTime(Action<EAsyncResult, double> aResponseHandler) {
        RequestResource(LEADERBOARD_RESET, null, null, null, delegate (EAsyncResult result, string response) {
            double value = 0.0;
            if (result == EAsyncResult.SUCCESS) {
                result = EAsyncResult.ERROR;
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt == 0) {
                        // nextReset is passed through as a raw double with no unit conversion; on
                        // failure the caller gets 0.0.
                        value = jSONNode["nextReset"].AsDouble;
                        result = EAsyncResult.SUCCESS;
                    }
                }
            }
            aResponseHandler(result, value);
        });
    }

    public void GetSavegame(string aAuthorizationToken, Action<EAsyncResult, byte[]> aResponseHandler) {
        Debug.Log("CloudServices::GetSavegame.");
        RequestResource(SAVE_RESOURCE, null, aAuthorizationToken, null, delegate (EAsyncResult result, string response) {
            Debug.Log($"CloudServices::GetSavegame. result : {result} Response: {response}");
            byte[] value = null;
            if (result == EAsyncResult.SUCCESS) {
                result = EAsyncResult.ERROR;
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt == 0) {
                        string text = (string)jSONNode["data"];
                        // A zero statusCode with a missing or empty data field is still reported
                        // as ERROR with a null byte array.
                        if (!string.IsNullOrEmpty(text)) {
                            // The save travels as base64 text in the JSON data field, the same
                            // form PostSavegame writes.
                            value = Convert.FromBase64String(text);
                            result = EAsyncResult.SUCCESS;
                        } else {
                            Debug.LogError("CloudServices::GetSavegame. base64Data == null");
                        }
                    }
                } else {
                    Debug.LogError("CloudServices::GetSavegame. json == null");
                }
            }
            aResponseHandler(result, value);
        });
    }

    public void PostSavegame(string aAuthorizationToken, byte[] aSaveData, Action<EAsyncResult> aResponseHandler = null) {
        Debug.Log("Post Savegame");
        JSONClass jSONClass = new JSONClass();
        // An empty save is written as an empty string directly; base64 of zero bytes is also
        // empty, so the body is the same either way.
        if (aSaveData.Length == 0) {
            jSONClass["data"] = string.Empty;
        } else {
            jSONClass["data"] = Convert.ToBase64String(aSaveData);
        }
        // The parameter is reused to hold the request body: the JSON text encoded as ASCII, which
        // holds because base64 text and the key are plain ASCII.
        aSaveData = System.Text.Encoding.ASCII.GetBytes(jSONClass.ToString());
        RequestResource(SAVE_RESOURCE, null, aAuthorizationToken, aSaveData, delegate (EAsyncResult result, string response) {
            Debug.Log("Post Savegame - Response: " + response);
            // Writes use the opposite rule from reads: a transport success stays SUCCESS unless a
            // parsed body carries a non-zero statusCode, so an unparseable or status-less body
            // still counts as success.
            if (result == EAsyncResult.SUCCESS) {
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt != 0) {
                        result = EAsyncResult.ERROR;
                    }
                }
            }
            if (aResponseHandler != null) {
                aResponseHandler(result);
            }
        });
    }

    public void GetScore(string aAuthorizationToken, int aBoardID, Action<EAsyncResult, ScoreEntry> aResponseHandler = null) {
        // Asks for the user's own entry at leaderboard/user?bossId=N, e.g. bossId=3 for board 3.
        // Success rests only on an entry node being present; statusCode is not checked here.
        RequestResource(SCORES_RESOURCE + "/user", "bossId=" + aBoardID, aAuthorizationToken, null, delegate (EAsyncResult result, string response) {
            ScoreEntry value = null;
            if (result == EAsyncResult.SUCCESS) {
                result = EAsyncResult.ERROR;
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode aJSON = jSONNode["entry"];
                    if (aJSON != null) {
                        value = ParseScore(aJSON);
                        result = EAsyncResult.SUCCESS;
                    }
                }
            }
            if (aResponseHandler != null) {
                aResponseHandler(result, value);
            }
        });
    }

    public void GetBoard(string aAuthorizationToken, int aBoardID, Action<EAsyncResult, ScoreEntry[], ScoreEntry> aResponseHandler = null) {
        RequestResource(SCORES_RESOURCE, "bossId=" + aBoardID, aAuthorizationToken, null, delegate (EAsyncResult result, string response) {
            ScoreEntry[] value = null;
            ScoreEntry value2 = null;
            if (result == EAsyncResult.SUCCESS) {
                result = EAsyncResult.ERROR;
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt == 0) {
                        JSONNode jSONNode3 = jSONNode["entries"];
                        JSONNode jSONNode4 = jSONNode["userEntry"];
                        if (jSONNode3 != null) {
                            // Every element of entries goes through ParseScore, so an element that
                            // is not a JSON object becomes a null slot instead of being dropped.
                            value = Array.ConvertAll(jSONNode3.AsArray.Cast<JSONNode>().ToArray(), (JSONNode e) => ParseScore(e));
                            result = EAsyncResult.SUCCESS;
                        }
                        // Success rests on entries alone; userEntry is optional and stays null
                        // when absent, even on SUCCESS.
                        if (jSONNode4 != null) {
                            value2 = ParseScore(jSONNode4);
                        }
                    }
                }
            }
            if (aResponseHandler != null) {
                aResponseHandler(result, value, value2);
            }
        });
    }

    public void PostScore(string aAuthorizationToken, int aBoardID, ScoreEntry aScore, Action<EAsyncResult> aResponseHandler = null) {
        JSONClass jSONClass = new JSONClass();
        jSONClass["score"].AsInt = aScore.m_Score;
        // Powers are sent as their enum integers joined by commas, e.g. two powers with values 2
        // and 5 become "2,5".
        jSONClass["powerup"] = string.Join(STRING_SEPARATORS[0].ToString(), Array.ConvertAll(aScore.m_Powers, (EPower e) => ((int)e).ToString()));
        jSONClass["bossId"].AsInt = aBoardID;
        byte[] aSaveData = System.Text.Encoding.ASCII.GetBytes(jSONClass.ToString());
        RequestResource(SCORES_RESOURCE, null, aAuthorizationToken, aSaveData, delegate (EAsyncResult result, string response) {
            if (result == EAsyncResult.SUCCESS) {
                JSONNode jSONNode = JSON.Parse(response);
                if (jSONNode != null) {
                    JSONNode jSONNode2 = jSONNode["statusCode"];
                    if (jSONNode2 != null && jSONNode2.AsInt != 0) {
                        result = EAsyncResult.ERROR;
                    }
                }
            }
            if (aResponseHandler != null) {
                aResponseHandler(result);
            }
        });
    }

    /// <summary>
    /// Every request goes to GameServerURL/resource plus an optional "?query"; e.g. leaderboard
    /// with bossId=3 becomes .../leaderboard?bossId=3. The Authorization header is added only for a
    /// non-empty token, while Content-Type is always JSON even when no body is sent.
    /// </summary>
    private void RequestResource(string aResource, string aQueryString = null, string aAuthorizationToken = null, byte[] aPostData = null, Action<EAsyncResult, string> aResponseHandler = null) {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(aAuthorizationToken)) {
            dictionary.Add(AUTH_HEADER_KEY, "Bearer " + aAuthorizationToken);
        }
        dictionary.Add("Content-Type", "application/json");
        aQueryString = (string.IsNullOrEmpty(aQueryString) ? string.Empty : ("?" + aQueryString));
        string url = string.Format("{0}/{1}{2}", MonoSingleton<Where2GoManager>.Instance.GameServerURL, aResource, aQueryString);
        MonoSingleton<WebRequestManager>.Instance.Request(url, dictionary, aPostData, aResponseHandler, false);
    }

    /// <summary>
    /// Returns null when the node is not a JSON object; otherwise any field whose key is missing
    /// keeps the ScoreEntry default.
    /// </summary>
    private ScoreEntry ParseScore(JSONNode aJSON) {
        ScoreEntry scoreEntry = null;
        if (aJSON.AsObject != null) {
            scoreEntry = new ScoreEntry();
            JSONNode jSONNode = aJSON["rank"];
            JSONNode jSONNode2 = aJSON["username"];
            JSONNode jSONNode3 = aJSON["score"];
            if (jSONNode != null) {
                scoreEntry.m_Rank = jSONNode.AsInt;
            }
            if (jSONNode2 != null) {
                scoreEntry.m_Username = jSONNode2;
            }
            if (jSONNode3 != null) {
                // The score is read as a float and truncated toward zero, so 1234.9 becomes 1234.
                scoreEntry.m_Score = (int)jSONNode3.AsFloat;
            }
            string text = aJSON["powers"];
            List<EPower> list = new List<EPower>();
            if (!string.IsNullOrEmpty(text)) {
                // Each token is converted on its own and tokens that fail, empty ones included,
                // are skipped, so "3,,x,7" yields powers 3 and 7. Values are cast without checking
                // that they name an EPower member. Missing powers give an empty array, never null.
                string[] array = text.Split(STRING_SEPARATORS);
                foreach (string value in array) {
                    try {
                        list.Add((EPower)Convert.ToInt32(value));
                    } catch { }
                }
            }
            scoreEntry.m_Powers = list.ToArray();
        }
        return scoreEntry;
    }
}
