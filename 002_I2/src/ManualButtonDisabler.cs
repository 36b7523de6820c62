/*
 * Disabler whose answer is a public flag, set in the inspector or from code.
 */
using UnityEngine;

public class ManualButtonDisabler : ButtonDisabler
{
    public bool ButtonEnabled = true;

    public override bool IsButtonEnabled()
    {
        return this.ButtonEnabled;
    }
}
