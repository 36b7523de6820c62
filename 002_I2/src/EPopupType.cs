/*
 * Popup kinds, resume or block, valued 0 and 1 respectively.
 */
using UnityEngine;

public enum EPopupType
{
    PopupTypeResume,
    PopupTypeBlock,
}
