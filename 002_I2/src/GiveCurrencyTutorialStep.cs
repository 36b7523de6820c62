/*
 * Tutorial step that tops the wallet up to RequiredCurrency of one currency type, can grant two
 * helmet blueprints, and can make tagged buttons non-interactive. With a dialog, the currency is
 * given when the dialog display completes, and the step completes when the dialog ends. Without a
 * dialog, Begin completes at once and Complete gives the currency itself.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class GiveCurrencyTutorialStep : AbstractTutorialStep
{
    public int RequiredCurrency;
    public ECurrencyType CurrencyType;
    public bool GiveHelmetBlueprint;
    public RData m_ClayHelmetVisorBlueprint;
    public RData m_ClayHelmetHeadgearBlueprint;

    public bool DisableAllButtons;

    public override void Begin(bool aReset = false)
    {
        if (DisableAllButtons)
        {
            EnableAllButtons(false);
        }

        base.Begin(false);
        
        if (mDialogList != null && mDialogList.Count > 0)
        {
            ShowDialog();
        }
        else
        {
            Complete();
        }
    }

    protected void EnableAllButtons(bool aAreEnabled = false)
    {
        // Only objects tagged Button that carry a ButtonIgloo are changed; the default argument
        // makes the call disable them.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
        int len = buttons.Length;
        for (int i = 0; i < len; i++)
        {
            ButtonIgloo button = buttons[i].GetComponent<ButtonIgloo>();
            if (button != null)
            {
                button.interactable = aAreEnabled;
            }

        }
    }

    public override void Complete()
    {
        // With a dialog, OnDialogDisplayCompleted already gave the currency, so it is not given
        // twice here.
        if (mDialogList == null || mDialogList.Count == 0)
        {
            GiveCurrency();
        }

        if (GiveHelmetBlueprint)
        {
            MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(m_ClayHelmetVisorBlueprint.target as Blueprint, EEconomyEventLocation.TutorialStep);
            MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(m_ClayHelmetHeadgearBlueprint.target as Blueprint, EEconomyEventLocation.TutorialStep);
        }

        base.Complete();
    }

    void GiveCurrency()
    {
        // Tops up instead of adding: with RequiredCurrency 100 and 30 stored, 70 is added; with
        // 120 stored, nothing is added and nothing is taken away.
        int missingCurrency = RequiredCurrency - MonoSingleton<InventoryManager>.Instance.Wallet.GetStoredCurrencyByType(CurrencyType);
        if (missingCurrency > 0)
        {
            MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(CurrencyType, missingCurrency, EEconomyEventLocation.TutorialStep);
        }
    }

    protected override void OnDialogCompleted()
    {
        Complete();
    }

    protected override void OnDialogDisplayCompleted()
    {
        GiveCurrency();
    }
}
