/*
 * Serializable description of one dialog line: its localization ID, speaker and side, plus the
 * audio to play and its sound bank data.
 */
using UnityEngine;
using FrimaEngine;
using System;

[Serializable]
public class DialogTextData
{
    public LocalizationID m_LocID;
    public EDialogSpeaker Speaker;
    public EDialogDirection DialogDirection;

    // Sound specific
    public string AudioToPlay;
    public string m_SoundBankToLoadAsync;
    public string m_SoundBankGUID;
}
