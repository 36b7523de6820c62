/*
 * Drives a knight model's look from its equipment progression. It swaps the main and emission
 * textures on each equipment slot's skinned mesh, plays an upgrade sequence with animator
 * triggers, per-slot FX and a sound, and fades a dissolve shader value for the avenging ultra
 * armor. InitVisualController must run first, because it caches the KnightVisualReference and
 * knight type that the other methods read. For an unlocked knight type it also stores the default
 * shield texture, subscribes to upgrade events and applies the current tiers. SetUpgradeFX must
 * have stored an FX handler before a full upgrade for this knight arrives, since the upgrade path
 * indexes that handler's FX list by slot.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class KnightVisualController : MonoBehaviour
{
    /// <summary>
    /// Fired at the start of every upgrade event. In UpgradeEquipment this duration is waited
    /// twice: after the trigger, and again after the slot FX starts.
    /// </summary>
    private const string ARMORSWITCH_TRIGGER = "ArmorSwitch";
    private const float ARMORSWITCH_DURATION = 1.0f;

    /// <summary>
    /// Fired once the slot FX has turned itself off. UpgradeEquipment then waits this long before
    /// clearing the upgrading flag.
    /// </summary>
    private const string ARMORGET_TRIGGER = "ArmorGet";
    private const float ARMORGET_DURATION = 4.0f;

    /// <summary>
    /// Shield material 1 texture captured at init, so ChangeShieldTextureBackToDefault can undo
    /// ChangeShieldTexture. It stays null for a locked knight type.
    /// </summary>
    private Texture m_ShieldDefaultTexture;
    private KnightVisualReference m_KnightVisualReference;
    private EKnightType m_KnightType;
    private KnightUpgradeFXHandler m_FxHandler;

    /// <summary>
    /// True from the first step of UpgradeEquipment until its final wait ends.
    /// </summary>
    private bool m_UpgradingKnight = false;
    public bool UpgradingKnight { get { return m_UpgradingKnight; } }

    /// <summary>
    /// When false, the controller neither subscribes to upgrade events nor unsubscribes in
    /// OnDestroy. The knight then shows only the tiers applied at init or by explicit
    /// SetVisualFromProgression calls.
    /// </summary>
    public bool m_EnableAutoRefresh = true;

    public void InitVisualController(EKnightType aKnightType)
    {
        m_KnightType = aKnightType;
        m_KnightVisualReference = this.gameObject.GetComponent<KnightVisualReference>();
        m_UpgradingKnight = false;

        if(MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(m_KnightType))
        {
            m_ShieldDefaultTexture = m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture;

            if (m_EnableAutoRefresh)
            {
                // Removed in OnDestroy under the same flag check.
                MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete += OnKnightEquipmentUpgradeCompleted;
            }

            SetVisualFromProgression();
        }
    }

    /// <summary>
    /// Before hiding the knight, turns off every enabled upgrade FX so none resumes when the knight
    /// is shown again. Showing the knight leaves the FX untouched.
    /// </summary>
    public void SetKnightActive(bool aActive)
    {
        if(!aActive && m_FxHandler != null)
        {
            foreach(UpgradeFx fx in m_FxHandler.m_UpgradeFXs)
            {
                if (fx.enabled)
                {
                    fx.enabled = false;
                }
            }
        }

        this.gameObject.SetActive(aActive);
    }

    /// <summary>
    /// Maps progression entries by position: 0 Helmet, 1 ShoulderPads, 2 Armor, 3 Weapon. Starts
    /// one texture load per slot. The four loads run independently and can finish in any order.
    /// </summary>
    public void SetVisualFromProgression()
    {
        KnightEquipmentProgressionData[] knightProgression = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.GetKnightProgression(m_KnightType).ProgressionByEquipmentSlot;

        SetVisualForEquipmentSlot(knightProgression[0].UnlockedTier, EBlueprintEquipmentSlotType.Helmet);
        SetVisualForEquipmentSlot(knightProgression[1].UnlockedTier, EBlueprintEquipmentSlotType.ShoulderPads);
        SetVisualForEquipmentSlot(knightProgression[2].UnlockedTier, EBlueprintEquipmentSlotType.Armor);
        SetVisualForEquipmentSlot(knightProgression[3].UnlockedTier, EBlueprintEquipmentSlotType.Weapon);
    }

    private void SetVisualForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        // The coroutine runs on the CoroutineManager singleton rather than this object, so
        // deactivating the knight does not stop a load in progress.
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadVisualResourceForEquipmentSlot(aUnlockedTier, aEquipmentSlot));
    }

    /// <summary>
    /// The tier indexes the slot's texture array directly; for example, tier 2 on Helmet takes
    /// m_HelmetTextures[2]. The coroutine waits for both textures to load, sets them on material 0
    /// of the slot's mesh, and only then disposes the two load handles.
    /// </summary>
    private IEnumerator LoadVisualResourceForEquipmentSlot(int aUnlockedTier, EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        EquipmentTextureInfo usedTextureForEquipmentSlot = GetTextureToApplyOnPart(aEquipmentSlot, aUnlockedTier);
        yield return usedTextureForEquipmentSlot.m_TextureMain.Load();

        yield return usedTextureForEquipmentSlot.m_TextureEmissive.Load();

        SkinnedMeshRenderer equipmentMesh = GetSkinnedMeshRendererByEquipmentSlot(aEquipmentSlot); 

        var textureMain = usedTextureForEquipmentSlot.m_TextureMain.target as Texture;
        // Renderer.materials hands back this renderer's own material instances, so the change
        // affects only this knight.
        equipmentMesh.materials[0].SetTexture("_MainTex", textureMain);

        var textureEmissive = usedTextureForEquipmentSlot.m_TextureEmissive.target as Texture;
        equipmentMesh.materials[0].SetTexture("_EmissionMap", textureEmissive);


        usedTextureForEquipmentSlot.m_TextureMain.Dispose();
        usedTextureForEquipmentSlot.m_TextureEmissive.Dispose();
    }

    /// <summary>
    /// A full upgrade runs the whole sequence, but only when it targets this knight type. A partial
    /// upgrade fires only the armor switch trigger, for any knight type, and changes no texture.
    /// </summary>
    public void OnKnightEquipmentUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData, bool aFullEquipmentUpgrade)
    {
        if (aFullEquipmentUpgrade)
        {
            if (aKnightType == m_KnightType)
            {
                this.StartCoroutine(UpgradeEquipment(aSlotType, aProgressionData));
            }
        }
        else
        {
            Animator knightAnimator = GetComponent<Animator>();
            if (knightAnimator)
            {
                knightAnimator.SetTrigger(ARMORSWITCH_TRIGGER);
            }
        }
    }

    /// <summary>
    /// With an animator, the sequence is: switch trigger and 1 s wait, slot FX on and another 1 s,
    /// texture swap, wait until the FX component disables itself, then the get trigger and a 4 s
    /// wait. Without an animator, both trigger waits are skipped.
    /// </summary>
    private IEnumerator UpgradeEquipment(EBlueprintEquipmentSlotType aEquipment, KnightEquipmentProgressionData aProgressionData)
    {
        m_UpgradingKnight = true;

        // playArmorSwitch anim.
        Animator animatorObj = GetComponent<Animator>();
        if (animatorObj)
        {
            animatorObj.SetTrigger(ARMORSWITCH_TRIGGER);
            yield return new WaitForSeconds(ARMORSWITCH_DURATION);
        }

        ActivateUpgradeFX(aEquipment);

        yield return new WaitForSeconds(ARMORSWITCH_DURATION);

        // The new textures load while the FX is still playing.
        SetVisualForEquipmentSlot(aProgressionData.UnlockedTier, aEquipment);
        
        // Waiting for upgradeFX to complete.
        while (m_FxHandler.m_UpgradeFXs[(int)aEquipment].enabled)
        {
            // The FX index equals the slot enum cast to int. The loop ends only when something
            // else disables that FX component.
            yield return null;
        }

        if (animatorObj)
        {
            animatorObj.SetTrigger(ARMORGET_TRIGGER);
            yield return new WaitForSeconds(ARMORGET_DURATION);
        }

        m_UpgradingKnight = false;

        // Stops the sound started in ActivateUpgradeFX.
        MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("Celebration");
    }

    /// <summary>
    /// Requires SetUpgradeFX to have stored a handler whose FX list has an entry for this slot's
    /// integer value.
    /// </summary>
    public void ActivateUpgradeFX(EBlueprintEquipmentSlotType aEquipment)
    {
        m_FxHandler.m_UpgradeFXs[(int)aEquipment].enabled = true;
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Celebration", 1.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Places the given FX handler at the knight's position and rotation. Each FX is reparented
    /// under the child named by its attach point, and its volume objects under the child named by
    /// its volume attach point. An FX is left in place unless both named children are found. The
    /// animator stays off until all reparenting is done.
    /// </summary>
    public IEnumerator SetUpgradeFX(KnightUpgradeFXHandler aFxHandler)
    {
        Animator animatorObj = GetComponent<Animator>();
        animatorObj.enabled = false;

        yield return null; // there is a bug. Animator mustn't be disabled and(or) enabled in the first frame. 

        m_FxHandler = aFxHandler;

        m_FxHandler.transform.position = this.transform.position;
        m_FxHandler.transform.rotation = this.transform.rotation;

        foreach (UpgradeFx fx in m_FxHandler.m_UpgradeFXs)
        {
            Transform attachPoint = GetChild(this.transform, fx.m_TargetAttachPointName);
            Transform attachVolumePoint = GetChild(this.transform, fx.m_TargetVolumeAttachPointName);

            if (attachPoint && attachVolumePoint)
            {
                fx.transform.parent = attachPoint;

                foreach (GameObject go in fx.m_UpgradeVolumes)
                {
                    go.transform.parent = attachVolumePoint;
                }
            }
        }

        animatorObj.enabled = true;
    }

    /// <summary>
    /// Searches t itself and all descendants, inactive ones included. Returns the first transform
    /// in hierarchy order whose name matches exactly, or null if none does.
    /// </summary>
    public Transform GetChild(Transform t, string name)
    {
        Component[] comps = t.GetComponentsInChildren(typeof(Transform), true);
        foreach (Transform comp in comps)
        {
            if (comp.gameObject.name == name)
            {
                return comp;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the texture on the shield's material 1. ChangeShieldTextureBackToDefault restores
    /// the texture captured at init.
    /// </summary>
    public void ChangeShieldTexture(Texture2D aNewTexture)
    {
        m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture = aNewTexture;
    }

    public void ChangeShieldTextureBackToDefault()
    {
        m_KnightVisualReference.m_ShieldPart.materials[1].mainTexture = m_ShieldDefaultTexture;
    }

    /// <summary>
    /// Each call starts a separate fade. A fade already running is not stopped.
    /// </summary>
    public void SetAvengingUltraArmor(bool aActivate)
    {
        if (aActivate)
        {
            StartCoroutine(UpdateAddAvengingUltraArmor());
        }
        else
        {
            StartCoroutine(UpdateRemoveAvengingUltraArmor());
        }
    }

    /// <summary>
    /// Raises _Dissolve from -0.5 to 1.5 at 2 units per second, about 1 s in total, on the base,
    /// helmet and chest materials only. The value is then pinned to exactly 1.5 because the last
    /// step can overshoot, for example 1.49 + 0.033 = 1.523.
    /// </summary>
    private IEnumerator UpdateAddAvengingUltraArmor()
    {
        float dissolveValue = -0.5f;

        while (dissolveValue < 1.5f)
        {
            dissolveValue += 2.0f * Time.deltaTime;

            m_KnightVisualReference.m_BasePart.materials[0].SetFloat("_Dissolve", dissolveValue);
            m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat("_Dissolve", dissolveValue);
            m_KnightVisualReference.m_ChestPart.materials[0].SetFloat("_Dissolve", dissolveValue);
            yield return null;
        }

        m_KnightVisualReference.m_BasePart.materials[0].SetFloat("_Dissolve", 1.5f);
        m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat("_Dissolve", 1.5f);
        m_KnightVisualReference.m_ChestPart.materials[0].SetFloat("_Dissolve", 1.5f);
    }

    /// <summary>
    /// Mirrors the add fade: 1.5 down to -0.5 over about 1 s, then pinned to -0.5 to remove any
    /// undershoot.
    /// </summary>
    private IEnumerator UpdateRemoveAvengingUltraArmor()
    {
        float dissolveValue = 1.5f;

        while (dissolveValue > -0.5f)
        {
            dissolveValue -= 2.0f * Time.deltaTime;

            m_KnightVisualReference.m_BasePart.materials[0].SetFloat("_Dissolve", dissolveValue);
            m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat("_Dissolve", dissolveValue);
            m_KnightVisualReference.m_ChestPart.materials[0].SetFloat("_Dissolve", dissolveValue);
            yield return null;
        }

        m_KnightVisualReference.m_BasePart.materials[0].SetFloat("_Dissolve", -0.5f);
        m_KnightVisualReference.m_HelmetPart.materials[0].SetFloat("_Dissolve", -0.5f);
        m_KnightVisualReference.m_ChestPart.materials[0].SetFloat("_Dissolve", -0.5f);
    }

    /// <summary>
    /// Armor maps to the base part and ShoulderPads to the chest part. Any unlisted slot falls back
    /// to the weapon part.
    /// </summary>
    private SkinnedMeshRenderer GetSkinnedMeshRendererByEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        SkinnedMeshRenderer equipmentPart = null;

        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                equipmentPart = m_KnightVisualReference.m_BasePart;
                break;
            case EBlueprintEquipmentSlotType.Helmet:
                equipmentPart = m_KnightVisualReference.m_HelmetPart;
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                equipmentPart = m_KnightVisualReference.m_ChestPart;
                break;
            case EBlueprintEquipmentSlotType.Weapon:
            default:
                equipmentPart = m_KnightVisualReference.m_WeaponPart;
                break;
        }

        return equipmentPart;
    }

    /// <summary>
    /// A tier at or beyond the slot array's length throws IndexOutOfRangeException.
    /// </summary>
    private EquipmentTextureInfo GetTextureToApplyOnPart(EBlueprintEquipmentSlotType aEquipmentSlot, int aTierNumber)
    {
        EquipmentTextureInfo[] usedEquipmentArray = GetTextureListForEquipmentSlot(aEquipmentSlot);

        var equipmentTexture = usedEquipmentArray[aTierNumber];

        return equipmentTexture;
    }

    /// <summary>
    /// Uses the same slot-to-part mapping as GetSkinnedMeshRendererByEquipmentSlot, so each texture
    /// list matches the mesh it is applied to. Knight data is looked up by the type set in
    /// InitVisualController.
    /// </summary>
    private EquipmentTextureInfo[] GetTextureListForEquipmentSlot(EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        EquipmentTextureInfo[] equipmentTextureArray = null;

        switch (aEquipmentSlot)
        {
            case EBlueprintEquipmentSlotType.Armor:
                equipmentTextureArray = EKnightMap.GetKnightData(m_KnightType).m_BaseTextures;
                break;
            case EBlueprintEquipmentSlotType.Helmet:
                equipmentTextureArray = EKnightMap.GetKnightData(m_KnightType).m_HelmetTextures;
                break;
            case EBlueprintEquipmentSlotType.ShoulderPads:
                equipmentTextureArray = EKnightMap.GetKnightData(m_KnightType).m_ChestTextures;
                break;
            case EBlueprintEquipmentSlotType.Weapon:
            default:
                equipmentTextureArray = EKnightMap.GetKnightData(m_KnightType).m_WeaponTextures;
                break;
        }

        return equipmentTextureArray;
    }

    /// <summary>
    /// Skips unsubscribing when the manager or its equipment progression no longer exists, for
    /// example during shutdown.
    /// </summary>
    private void OnDestroy()
    {
        if (m_EnableAutoRefresh && MonoSingleton<ProgressionManager>.IsInstantiated && MonoSingleton<ProgressionManager>.Instance.EquipmentProgression != null)
        {
            MonoSingleton<ProgressionManager>.Instance.EquipmentProgression.OnKnightEquipmentUpgradeComplete -= OnKnightEquipmentUpgradeCompleted;
        }
    }
}
