/*
 * Animates one daily bonus chest: two meshes whose materials dissolve in and out, a UI panel and
 * flare that fade with them, a countdown label, and a reward icon with an amount. InitChest must
 * run first, because it records the panel and flare alphas that both spawn coroutines use as fade
 * rates. It then either spawns the chest or shows it only when it is the selected one. Spawn and
 * SpawnOut start coroutines that drive the _Dissolve float on material 0 and the _TintColor alpha
 * on material 1 of both meshes.
 */
using FrimaEngine;
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DailyBonusChest : MonoBehaviour
{
    public Transform m_Top;

    public Transform m_Base;

    public GameObject m_SpawnFX;

    public TextMeshProUGUI m_Timer;

    public ImageIgloo m_ChestPanel;

    public ImageIgloo m_PanelFlare;

    public ImageIgloo m_IconBluePrint;

    public ImageIgloo m_IconMemoryBit;

    public TextMeshProUGUI m_LootAmount;

    private float m_ChestPanelInitialAlpha;

    private float m_PanelFlareInitialAlpha;

    public void InitChest(bool aSelectedChest, EDailyBonusStep aStep)
    {
        // These are read before Spawn zeroes the alphas, so they hold the authored values that the
        // fades climb back toward.
        m_ChestPanelInitialAlpha = m_ChestPanel.color.a;
        m_PanelFlareInitialAlpha = m_PanelFlare.color.a;

        HideReward();

        m_SpawnFX.SetActive(false);
        SetTimerActive(false);

        // In the wait and pickup steps only the chosen chest is shown, with no spawn animation.
        switch (aStep)
        {
            case EDailyBonusStep.STEP_CHOOSE:
                Spawn();
                break;
            case EDailyBonusStep.STEP_WAIT:
                gameObject.SetActive(aSelectedChest);
                break;
            case EDailyBonusStep.STEP_PICKUP:
                gameObject.SetActive(aSelectedChest);
                break;
        }
    }

    public void Spawn()
    {
        gameObject.SetActive(true);
        // A fade-out still running (it lasts as long as the popup's one-second beat) would hide
        // the chest again when it ends.
        StopAllCoroutines();
        m_SpawnFX.SetActive(false);

        Color tmpColor = m_ChestPanel.color;
        tmpColor.a = 0f;
        m_ChestPanel.color = tmpColor;

        tmpColor = m_PanelFlare.color;
        tmpColor.a = 0f;
        m_PanelFlare.color = tmpColor;

        // Both ramps start from these values: dissolve and tint at zero, then raised by
        // SpawnUpdate.
        m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", 0);
        m_Base.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", 0);

        Color FXColor = Color.white;
        FXColor.a = 0f;
        m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", FXColor);
        m_Base.GetComponent<Renderer>().materials[1].SetColor("_TintColor", FXColor);

        StartCoroutine(SpawnUpdate());
    }

    public void DisplayWaitTime(TimeSpan aRemainingTime)
    {
        // Zero or negative remaining time hides the label instead of showing a countdown.
        if(aRemainingTime.TotalSeconds > 0)
        {
            // The label is only activated when hidden, so calling this every frame doesn't
            // re-toggle it.
            if(m_Timer.gameObject.activeSelf == false)
            {
                SetTimerActive(true);
            }

            // For example 1 hour, 5 minutes and 3 seconds is shown as "1:05:03".
            m_Timer.text = aRemainingTime.Hours + ":" + aRemainingTime.Minutes.ToString().PadLeft(2, '0') + ":" + aRemainingTime.Seconds.ToString().PadLeft(2, '0');
        }
        else
        {
            SetTimerActive(false);
        }
    }

    public void SetTimerActive(bool aActive)
    {
        m_Timer.gameObject.SetActive(aActive);
    }

    public void PickupChest()
    {
        m_SpawnFX.SetActive(true); //Show superpower circle FX
        MonoSingleton<AudioManager>.Instance.PlaySound("Chest_Pickup_SFX", this.transform, 1f, 0f, 0f);
    }

    public void ShowReward(EItemType aItemType,int aAmount)
    {
        // Blueprint shows the blueprint icon, Currency the memory bit icon; any other type shows
        // neither icon but still shows the amount.
        m_IconBluePrint.gameObject.SetActive(aItemType == EItemType.Blueprint);
        m_IconMemoryBit.gameObject.SetActive(aItemType == EItemType.Currency);
        m_LootAmount.gameObject.SetActive(true);

        // An amount of 450 is shown as "X 450".
        m_LootAmount.text = "X " + aAmount;
    }

    public void HideReward()
    {
        m_IconBluePrint.gameObject.SetActive(false);
        m_IconMemoryBit.gameObject.SetActive(false);
        m_LootAmount.gameObject.SetActive(false);
    }

    public void SpawnOut()
    {
        StartCoroutine(SpawnOutUpdate());
    }

    private IEnumerator SpawnUpdate()
    {
        float dissolvePower = 0f;

        Color tmpColor = m_ChestPanel.color;
        Color tmpColorFlare = m_PanelFlare.color;

        while (dissolvePower < 1f)
        {
            // Alpha rises by the authored alpha per second, so after the one-second dissolve it is
            // back near its initial value; with 0.8 it gains 0.8 per second.
            tmpColor.a += Time.deltaTime * m_ChestPanelInitialAlpha;
           
            m_ChestPanel.color = tmpColor;

            tmpColorFlare.a += Time.deltaTime * m_PanelFlareInitialAlpha;

            m_PanelFlare.color = tmpColorFlare;


            dissolvePower += Time.deltaTime;

            m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolvePower);
            m_Base.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolvePower);

            yield return null;
        }

        Color tmpFXColor = Color.white;
        tmpFXColor.a = 0;

        // This second phase only begins after the dissolve reaches 1, so a full spawn takes about
        // two seconds.
        while (tmpFXColor.a < 1f)
        {
            tmpFXColor.a += Time.deltaTime;

            m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", tmpFXColor);
            m_Base.GetComponent<Renderer>().materials[1].SetColor("_TintColor", tmpFXColor);

            yield return null;
        }
    }

    private IEnumerator SpawnOutUpdate()
    {
        float dissolvePower = 1f;

        Color tmpFXColor = Color.white;
        tmpFXColor.a = 1;

        Color tmpColor = m_ChestPanel.color;
        Color tmpColorFlare = m_PanelFlare.color;

        while (dissolvePower > 0f)
        {
            tmpColor.a -= Time.deltaTime * m_ChestPanelInitialAlpha;

            m_ChestPanel.color = tmpColor;

            tmpColorFlare.a -= Time.deltaTime * m_PanelFlareInitialAlpha;

            m_PanelFlare.color = tmpColorFlare;
            dissolvePower -= Time.deltaTime;

            m_Top.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolvePower);
            m_Base.GetComponent<Renderer>().materials[0].SetFloat("_Dissolve", dissolvePower);

            // The tint fades three times faster than the dissolve, reaching zero after about a
            // third of a second.
            tmpFXColor.a -= Time.deltaTime * 3;
           
            m_Top.GetComponent<Renderer>().materials[1].SetColor("_TintColor", tmpFXColor);
            m_Base.GetComponent<Renderer>().materials[1].SetColor("_TintColor", tmpFXColor);

            yield return null;
        }

        // The chest stays inactive until Spawn reactivates it.
        gameObject.SetActive(false);
    }

}
