/*
 * Video test panel. Each time it is shown, it fetches a JSON list of video formats, labels one
 * button per format with its quality and format, and hides the unused buttons. Clicking a button
 * plays that format's URL through VideoPlaybackManager, or stops playback if a video is already
 * playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc.SimpleJSON;

public class VideoTesterCheatPanel : CheatSectionPanel {

    private struct VideoTestData {
        public string m_URL;
        public string m_Quality;
        public string m_Format;
    }

    /// <summary>
    /// Endpoint queried for the list of video formats.
    /// </summary>
    private const string ENDPOINT_URL = "http://www.video-catalog.example/en-US/mediaplayer/api/video.json/2D5BBB8E-98E7-4935-94D2-25464D87F105";

    public List<GameObject> m_Buttons;

    private List<VideoTestData> m_VideoTestData;



    public override void Show() {
        base.Show();
        // Each Show starts a new request, and that request resets the loaded list.
        StartCoroutine(LoadVideoData());
    }

    private IEnumerator LoadVideoData() {
        m_VideoTestData = new List<VideoTestData>();

        WWW www = new WWW(ENDPOINT_URL);
        // Waits until the request finishes before reading error or text.
        yield return www;

        if(string.IsNullOrEmpty(www.error)) {
            string response = www.text;
            JSONNode videoData = JSON.Parse(response);
            JSONNode videoFormats = videoData["VideoFormats"];

            // Button i maps to format i: 3 formats and 5 buttons show buttons 0-2, hide buttons
            // 3-4 and leave 3 entries; child 0 gets the quality text and child 1 the format.
            for(int i = 0; i < m_Buttons.Count; ++i) {
                if(i < videoFormats.Count) {
                    m_Buttons[i].SetActive(true);
                    JSONNode videoTest = videoFormats[i];
                    VideoTestData data = new VideoTestData();
                    data.m_URL = videoTest["Url"];
                    data.m_Quality = videoTest["Quality"];
                    data.m_Format = videoTest["Format"];
                    m_VideoTestData.Add(data);


                    m_Buttons[i].transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = data.m_Quality;
                    m_Buttons[i].transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = data.m_Format;
                    
                } else {
                    m_Buttons[i].SetActive(false);
                }
            }

        } else {
            // On failure the buttons keep their previous state while the list stays empty.
            Debug.LogWarning("Error < " + www.error + 
                " > while loading video data from : " +
                "http://www.video-catalog.example/en-US/mediaplayer/api/video.json/2D5BBB8E-98E7-4935-94D2-25464D87F105");
        }
    }

    /// <summary>
    /// aID must be below the number of loaded formats; before loading finishes the list is empty
    /// and indexing it throws.
    /// </summary>
    public void OnVideoLauncherBtnClick(int aID) {
        if(FrimaEngine.MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying) {
            OnVideoStopBtnClick();
        } else {
            PlayVideo(m_VideoTestData[aID].m_URL);
        }
    }

    private void PlayVideo(string aURL) {
        Debug.Log("Starting video : " + aURL);
        FrimaEngine.MonoSingleton<VideoPlaybackManager>.Instance.PlayVideo(aURL, true);
    }


    public void OnVideoStopBtnClick() {
        if(FrimaEngine.MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying) {
            Debug.Log("Stopping video...");
            FrimaEngine.MonoSingleton<VideoPlaybackManager>.Instance.StopVideo();
        } else {
            Debug.Log("Video already stopped...");
        }
    }
}
