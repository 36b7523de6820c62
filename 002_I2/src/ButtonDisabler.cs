/*
 * Abstract condition that ButtonDisablerController polls each frame. Start adds that controller to
 * the object if GetComponent finds none.
 */
using UnityEngine;

[RequireComponent(typeof(ButtonDisablerController))]
public abstract class ButtonDisabler : MonoBehaviour
{
    public abstract bool IsButtonEnabled();

    public void Start()
    {
        ButtonDisablerController btnCtrl = this.GetComponent<ButtonDisablerController>();
        if (btnCtrl == null)
        {
            this.gameObject.AddComponent<ButtonDisablerController>();
        }
    }
}
