/*
 * Shows a found/required blueprint count as colored rich text and toggles its own visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnightEquipmentBlueprintView : MonoBehaviour
{
    public TMPro.TextMeshProUGUI CountDisplayLabel;

    /// <summary>
    /// These colors are static, so changing them affects every instance.
    /// </summary>
    public static Color m_BluePrintMissingColor = Color.red;
    public static Color m_BluePrintOkColor = Color.green;

    public void UpdateBlueprintDisplay(int aBluePrintFound, int aRequiredBlueprint)
    {
        string labelText = aBluePrintFound + "/" + aRequiredBlueprint;
        // The found count is red while short of the requirement and green once it is met, with the
        // slash and requirement in white. For example, 3 found of 5 shows a red 3 and a white /5.
        if (aBluePrintFound < aRequiredBlueprint)
        {
            labelText = "<color=" + ColorUtil.ColorToHex(m_BluePrintMissingColor) + ">"
                        + aBluePrintFound + "</color><color=" + ColorUtil.ColorToHex(Color.white) + ">" + "/" + aRequiredBlueprint + "</color>";
        }
        else
        {
            labelText = "<color=" + ColorUtil.ColorToHex(m_BluePrintOkColor) + ">"
                        + aBluePrintFound + "</color><color=" + ColorUtil.ColorToHex(Color.white) + ">" + "/" + aRequiredBlueprint + "</color>";
        }

        CountDisplayLabel.text = labelText;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
