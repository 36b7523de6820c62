using FrimaEngine;
using UnityEngine;

/// <summary>
/// class FogOfWarProps.
/// Script attached to the Environment shared between Knightonia, Planetbreaker and Battle
/// to control the contrast of the maps based on the player progression.
/// </summary>
public class FogOfWarProps : MonoBehaviour
{
    private const float fadeoutTime = 4.0f; // Time to fade the contrast in for unlocked props

    public EZone worldmapZone;
    public EZone worldmapBorderZone;
    public bool isBorder;
    public float borderFadeOut = 0.1f;

    Renderer rendererCmp;
    Renderer[] renderChildList;

    /// <summary>
    /// Contrast multiplier, from 0 (darkened) to 1 (full contrast). A locked prop that is not a
    /// border starts at 0.
    /// </summary>
    private float fadeoutValue;

    private void Start()
    {
        if (!MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(this.worldmapZone))
        {
            // A border prop gets partial contrast when its neighbouring zone is unlocked.
            // Knightonia counts as unlocked here without a check.
            if (this.isBorder && (MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(this.worldmapBorderZone) || this.worldmapBorderZone == EZone.Knightonia))
            {
                this.fadeoutValue = borderFadeOut;
            }
        }
        else
        {
            this.fadeoutValue = 1.0f;       // Full contrast
        }

        this.rendererCmp = GetComponent<Renderer>();
        // GetComponentsInChildren also returns the renderer on this object, so its materials are
        // set again in the child loop.
        this.renderChildList = GetComponentsInChildren<Renderer>();

        UpdateShaders();
    }

    private void UpdateShaders()
    {
        // outline
        if (this.rendererCmp != null)
        {
            // Renderer.materials gives this renderer its own material instances, so each prop is
            // tinted independently.
            for (int i = 0; i < this.rendererCmp.materials.Length; ++i)
            {
                this.rendererCmp.materials[i].SetColor("_Color", new Color(this.fadeoutValue, this.fadeoutValue, this.fadeoutValue));
                this.rendererCmp.materials[i].SetColor("_TintColor", new Color(this.fadeoutValue, this.fadeoutValue, this.fadeoutValue));
            }
        }

        //renderers of all children without require if they are the same renderer as the main one
        for (int child = 0; child < renderChildList.Length; child++)
        {
            //NOT USING LINQ BECAUSE IT'S SLOOOOW
            if (renderChildList[child])
            {
                for (int i = 0; i < renderChildList[child].materials.Length; ++i)
                {
                    this.renderChildList[child].materials[i].SetColor("_Color", new Color(this.fadeoutValue, this.fadeoutValue, this.fadeoutValue));
                    this.renderChildList[child].materials[i].SetColor("_TintColor", new Color(this.fadeoutValue, this.fadeoutValue, this.fadeoutValue));
                }
            }
        }
    }

    private void Update()
    {
        // At 0.25 per second, a fade from 0 to 1 takes about four seconds.
        if (this.fadeoutValue <= 0.99f)
        {

            if (MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(this.worldmapZone))
            {
                this.fadeoutValue += Time.deltaTime * 0.25f;

                // Round to fix decimal issues
                if (this.fadeoutValue >= 0.99f)
                {
                    this.fadeoutValue = 1.0f;
                }

                this.UpdateShaders();
            }
            else if (this.fadeoutValue <= 0.14f && this.isBorder)
            {
                if (MonoSingleton<ProgressionManager>.InstanceOrCreate.ZoneProgression.IsZoneUnlocked(this.worldmapBorderZone) || this.worldmapBorderZone == EZone.Knightonia)
                {
                    this.fadeoutValue += Time.deltaTime * 0.25f;

                    // Round to fix decimal issues
                    if (this.fadeoutValue >= this.borderFadeOut - 0.01f)
                    {
                        this.fadeoutValue = this.borderFadeOut;
                    }

                    this.UpdateShaders();
                }
            }
        }
    }
}
