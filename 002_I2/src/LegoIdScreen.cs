/*
 * Shows the connected user's name from the account manager's connection info. The label keeps its
 * existing text when the name is null.
 */
using FrimaEngine;
using TMPro;

public class LegoIdScreen : UIScreen {

    public TextMeshProUGUI m_UserName;

    public void Awake() {
        LegoIdManager.ConnectionInfo conInfo = MonoSingleton<LegoIdManager>.Instance.ConInfo;
        string name = conInfo.data.userName;
        if (name != null)
        {
            m_UserName.text = name;
        }
    }
}
