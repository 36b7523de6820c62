/*
 * Fills the team slots of the mission briefing from the current party when the object starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;
using UnityEngine.UI;

public class MissionBriefingTeam : MonoBehaviour
{
    public List<ImageIgloo> CharacterImages;
	public List<Text> CharacterNames;
	public List<GameObject> SelectMoreCharacter;
    
    private void Start()
    {
		ReadOnlyCollection<EKnightType> party = MonoSingleton<ProgressionManager>.Instance.GetParty();

        for(int i = 0 ; i < CharacterImages.Count ; i++)
        {
            // A slot is hidden when the party has no member at that index or the member is None.
            if (i > party.Count - 1 || party[i] == EKnightType.None)
            {
                // Deactivate
                CharacterImages[i].gameObject.SetActive( false );
                
                // The "select more" prompt is only turned on, never off, here; with a party of 2
                // and 3 unlocked characters, slot 2 is hidden and its prompt is shown.
                if(MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList().Count  > i)
                {
                    SelectMoreCharacter[ i ].SetActive( true );
                }
				CharacterNames [i].text = string.Empty;
            }
            else
            {
                // Portrait sprite names are built from the knight data's sprite name between a
                // "UiKnightPict" prefix and a "_Ui" suffix.
                KnightData data = EKnightMap.GetKnightData(party[i]);

                CharacterImages[i].SpriteName = "UiKnightPict" + data.m_KnightSpriteName + "_Ui";
                CharacterImages[i].Refresh();

                CharacterNames[i].text = data.LocalizedFirstName;
            }
        }
    }
}
