/*
 * Runs the garage scene. It instantiates the selected vehicle under an anchor, gives each part
 * built or unbuilt materials from the player's progression, and moves between upgrade view,
 * interaction and part-building states. Switching to interaction or build first waits for the
 * interaction screen to load, saves the current camera and anchor positions, then slides both to
 * the build positions; going back to upgrade view slides them back to the saved positions. In
 * build mode a second copy of the vehicle, showing only the chosen part, follows the mouse. Its
 * PartBuilded event updates progression, rebuilds the displayed vehicle, raises this class's own
 * PartBuilded and, after a delay, returns to upgrade view.
 */
using FrimaEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GarageManager : MonoSingleton<GarageManager>
{
    #region fields
    /// <summary>
    /// MoveCameraAndAnchor loops until elapsed seconds reach this value and also uses those seconds
    /// directly as the lerp fraction, so with a value of 1 the move ends exactly on its target.
    /// </summary>
    private const float MOVE_CAMERA_DURATION = 1f;
    /// <summary>
    /// Animator bool toggled by VehiculeInteraction on a click; SwitchScreenToUpgradeView clears it
    /// for the Lance vehicle.
    /// </summary>
    private const string VEHICLE_ANIM_NAME = "Interact";

    /// <summary>
    /// UPGRADE_MODE is the state set in Start; the other two are entered through
    /// SwitchScreenToInteraction and SwitchScreenToBuild.
    /// </summary>
    private enum EGarageState
    {
        INTERACTION_MODE,
        BUILD_MODE,
        UPGRADE_MODE
    }

    /// <summary>
    /// VehiculeInteraction counts a press as a rotation, not a click, once its per-frame rotation
    /// speed exceeds this value.
    /// </summary>
    public float m_MaxRotationForClick = 0.0001f;
    /// <summary>
    /// The rotation tuning values below are read every frame by VehiculeInteraction: the speed cap
    /// while the button is held, the cap after release, the pixels-to-degrees factor and the
    /// deceleration per second.
    /// </summary>
    public float m_MaxRotationSpeed = 40;
    public float m_MaxLooseRotationSpeed = 40;
    public float m_RotationSpeed = 20;
    public float m_DecelSpeed = 10;
    /// <summary>
    /// Seconds waited after a part is placed before returning to upgrade view; m_CelebrationTime
    /// replaces it when that part completes the vehicle.
    /// </summary>
    public float m_BuildWaitTime = 3.0f;
    public float m_CelebrationTime = 4.0f;
    public int m_BluePrintMaxCount = 5;
    public Camera MainCamera;
    public VehiculeAnchor m_VehiculeAnchor;
    public GameObject m_CameraPositionBuild;
    public GameObject m_AnchorPositionBuild;
    public Color m_NotEnoughBluePrint;
    public Color m_EnoughBluePrint;
    public LocalizationID m_CompletedID;
    /// <summary>
    /// Vertical range that VehiculeBuildFollowMouse clamps the dragged part's world Y to.
    /// </summary>
    public float m_MinMovePartY;
    public float m_MaxMovePartY;
    [HideInInspector]
    public int m_CurrentVehicleIndex;

    /// <summary>
    /// Incremented per placed part and indexed by the part type cast to int, so part type values
    /// have to stay within 0..2.
    /// </summary>
    private int[] m_UpgradeCount = new int[3];
    private VehiculeData mCurrentVehiculeDisplayed;
    private VehiculeProgression mCurrentVehiculeProgression;
    private GameObject mCurrentVehicule;
    private VehiculeReference mVehiculeReference;
    private Animator mVehiculeAnimator;
    private GameObject mVehiculePartToBuild;
    /// <summary>
    /// Both saved positions are captured when the interaction screen finishes loading and are the
    /// targets when returning to upgrade view.
    /// </summary>
    private Vector3 mOriginalAnchorPosition;
    private Vector3 mOriginalCameraPosition;
    private EGarageState mCurrentState;
    private VehiculePartFX m_CurrentFXScriptOnVehicule;
    /// <summary>
    /// Set after the interaction screen loads; PartBuildedCelebration calls PlayCelebration on it.
    /// </summary>
    public GarageInteractionScreen m_InteractionScreen;

    /// <summary>
    /// Raised after a part is placed, once its progression is updated and the displayed vehicle has
    /// been rebuilt.
    /// </summary>
    public event Action<VehiculePart> PartBuilded;
    #endregion

    #region accessors
    public GameObject CurrentVehicule
    {
        get { return mCurrentVehicule; }
    }

    public VehiculeData CurrentVehiculeData
    {
        get { return mCurrentVehiculeDisplayed; }
    }

    public VehiculeProgression CurrentVehiculeProgression
    {
        get { return mCurrentVehiculeProgression; }
    }
    #endregion

    #region MonoSingleton override
    protected override void Init()
    {
    }
    #endregion

    #region privateMethods
    private void Start()
    {
        mCurrentState = EGarageState.UPGRADE_MODE;

        // We display the garage upgrade by default.
        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.GarageScreen);
    }

    protected override void OnDestroy()
    {
        DestroyPreviousVehicule();
    }

    public bool IsInInteractionMode()
    {
        return mCurrentState == EGarageState.INTERACTION_MODE;
    }

    public bool IsInUpgradeMode()
    {
        return mCurrentState == EGarageState.UPGRADE_MODE;
    }

    public void DisplayVehicule(VehiculeData aVehiculeData)
    {
        // Store the euler angle of the current vehicle for the cases where we upgrade.
        Vector3 lEuleurAngle = Vector3.zero;
        if (mCurrentVehicule != null)
        {
            lEuleurAngle = mCurrentVehicule.transform.eulerAngles;
            DestroyPreviousVehicule();
        }

        mCurrentVehiculeDisplayed = aVehiculeData;
        // The progression is looked up by the vehicle's knight type and is created if none exists
        // yet.
        mCurrentVehiculeProgression = MonoSingleton<ProgressionManager>.Instance.GarageProgression.GetVehiculeProgressionByKnight(mCurrentVehiculeDisplayed.KnightType);

        // Create the vehicle
        mCurrentVehicule = Instantiate(mCurrentVehiculeDisplayed.VehiculeMesh.target) as GameObject;
        mVehiculeReference = mCurrentVehicule.GetComponent<VehiculeReference>();
        mVehiculeAnimator = mCurrentVehicule.GetComponentInChildren<Animator>();
        // The rotation is set before parenting with world position kept, so the vehicle keeps the
        // world angle it had before the rebuild.
        mVehiculeReference.transform.eulerAngles = lEuleurAngle;
        mVehiculeReference.transform.SetParent(m_VehiculeAnchor.transform, true);
        mVehiculeReference.transform.localPosition = Vector3.zero;
        m_VehiculeAnchor.VehiculeTransform = mVehiculeReference.transform;
        // The platform is reparented under the new vehicle transform so it follows that transform,
        // for example when the vehicle is rotated.
        m_VehiculeAnchor.m_Platform.SetParent(m_VehiculeAnchor.VehiculeTransform);

        if (mCurrentVehiculeProgression.IsVehiculeFullyBuilded())
        {
            m_VehiculeAnchor.PlayCelebrationFX(false);
        }
        else
        {
            m_VehiculeAnchor.KillCelebrationFX();
        }

        // Apply the built or not built materials on each part
        DeactivatePart();
    }

    public void SwitchScreenToInteraction()
    {
        mCurrentState = EGarageState.INTERACTION_MODE;
        // Stopping coroutines cancels any camera move or celebration still running, so two moves
        // never write the camera and anchor positions at once.
        StopAllCoroutines();
        StartCoroutine(ShowGarageInteractionScreen(false));
    }

    public void SwitchScreenToUpgradeView()
    {
        mCurrentState = EGarageState.UPGRADE_MODE;
        DeleteVehiculePartToBuild();
        StopAllCoroutines();

        UnityScreenManagerGame.Instance.ChangeScreen(EScreen.GarageScreen);
        StartCoroutine(MoveCameraAndAnchor(mOriginalAnchorPosition, mOriginalCameraPosition, false));
        // Re-enables the vehicle collider that SwitchScreenToBuild turned off, so
        // VehiculeInteraction receives clicks again.
        mCurrentVehicule.GetComponent<BoxCollider>().enabled = true;

        // Clears the Interact flag left set on the Lance vehicle by a click in interaction mode.
        if(mCurrentVehiculeDisplayed.KnightType == EKnightType.Lance && mVehiculeAnimator.GetBool(VEHICLE_ANIM_NAME))
        {
            mVehiculeAnimator.SetBool(VEHICLE_ANIM_NAME, false);
        }
    }

    private void DeleteVehiculePartToBuild()
    {
        // Returning early lets SwitchScreenToUpgradeView call this when no part is being placed.
        if (mVehiculePartToBuild == null)
        {
            return;
        }

        VehiculeBuildFollowMouse lFollowMouse = mVehiculePartToBuild.GetComponent<VehiculeBuildFollowMouse>();
        // Unsubscribing before Destroy keeps a destroyed part from calling OnPartBuilded.
        lFollowMouse.PartBuilded -= OnPartBuilded;
        Destroy(mVehiculePartToBuild);
        mVehiculePartToBuild = null;
    }

    public void SwitchScreenToBuild(VehiculePart aVehiculePart)
    {
        mCurrentState = EGarageState.BUILD_MODE;
        // With the vehicle collider off, the vehicle's own mouse handlers do not fire while a part
        // is being placed.
        mCurrentVehicule.GetComponent<BoxCollider>().enabled = false;
        StopAllCoroutines();
        StartCoroutine(ShowGarageInteractionScreen(true));
        DisplayVehiculePartToBuild(aVehiculePart);
    }

    private IEnumerator ShowGarageInteractionScreen(bool aVehiculeFaceCam)
    {
        Coroutine<UIScreen> screenLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.GarageInteractionScreen);
        // The new screen is used only after its load coroutine finishes, because Value is read
        // right after.
        yield return screenLoad.coroutine;

        m_InteractionScreen = screenLoad.Value as GarageInteractionScreen;
        // "Tap to play" text is shown only when every part of the vehicle is built.
        m_InteractionScreen.m_TapToPlayText.gameObject.SetActive(mCurrentVehiculeProgression.IsVehiculeFullyBuilded());

        mOriginalAnchorPosition = m_VehiculeAnchor.transform.position;
        mOriginalCameraPosition = MainCamera.transform.position;

        // Started as a separate coroutine, so it runs even after this coroutine ends.
        StartCoroutine(MoveCameraAndAnchor(m_AnchorPositionBuild.transform.position, m_CameraPositionBuild.transform.position, aVehiculeFaceCam));
    }

    /// <summary>
    /// Spawns a full second copy of the vehicle at the anchor's position and rotation and scales it
    /// to the anchor's first child. It then hides every part except the one whose index is
    /// aVehiculePart.m_IndexInArray; that part gets built materials and an orange glow, while the
    /// same part on the displayed vehicle glows white.
    /// </summary>
    private void DisplayVehiculePartToBuild(VehiculePart aVehiculePart)
    {
        mVehiculePartToBuild = Instantiate(mCurrentVehiculeDisplayed.VehiculeMesh.target) as GameObject;
        mVehiculePartToBuild.transform.rotation = m_VehiculeAnchor.transform.rotation;
        mVehiculePartToBuild.transform.localScale = m_VehiculeAnchor.transform.GetChild(0).localScale;
        mVehiculePartToBuild.transform.position = new Vector3(m_VehiculeAnchor.transform.position.x,
                                                              m_VehiculeAnchor.transform.position.y,
                                                              m_VehiculeAnchor.transform.position.z);
        VehiculeBuildFollowMouse lFollowMouse = mVehiculePartToBuild.AddComponent<VehiculeBuildFollowMouse>();
        lFollowMouse.MainCamera = MainCamera;
        lFollowMouse.TargetPosition = m_VehiculeAnchor.transform;
        lFollowMouse.PartBuilded += OnPartBuilded;
        lFollowMouse.VehiculePart = aVehiculePart;

        VehiculeReference lVehiculeReference = mVehiculePartToBuild.GetComponent<VehiculeReference>();
        for (int i = 0; i < lVehiculeReference.PartsData.Count; ++i)
        {
            if (i == aVehiculePart.m_IndexInArray)
            {
                for (int j = 0; j < lVehiculeReference.PartsData[i].m_Mesh.Count; ++j)
                {
                    // Materials come from the displayed vehicle's PartsData at the same index, so
                    // both instances need the same part layout.
                    lVehiculeReference.PartsData[i].m_Mesh[j].materials = mVehiculeReference.PartsData[i].m_BuildedMat.ToArray();
                    
                    VehiculePartFX lPartFXComponent = lVehiculeReference.PartsData[i].m_Mesh[j].GetComponent<VehiculePartFX>();
                    if (lPartFXComponent != null)
                    {
                        lPartFXComponent.PlayFXGlowOrange();
                    }

                    lPartFXComponent = mVehiculeReference.PartsData[i].m_Mesh[j].GetComponent<VehiculePartFX>();
                    if (lPartFXComponent != null)
                    {
                        lPartFXComponent.PlayFXGlowWhite();
                    }
                   
                }
            }
            else
            {
                for (int j = 0; j < lVehiculeReference.PartsData[i].m_Mesh.Count; ++j)
                {
                    lVehiculeReference.PartsData[i].m_Mesh[j].gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnPartBuilded(VehiculePart aVehiculePart)
    {
        // Update the progression
        VehiculePartProgression lPartProgression = mCurrentVehiculeProgression.GetPartProgressionByVehiclePartType(aVehiculePart.PartType);

        // The part is marked built and placed, its level rises by one and its upgrade timer stops
        // before anything is redrawn.
        lPartProgression.CurrentLevel++;
        lPartProgression.IsBuilded = true;
        lPartProgression.UpgradeTimer.Ongoing = false;
        lPartProgression.IsPlacedOnVehicule = true;
        
        // Refresh the vehicle that is build
        DisplayVehicule(mCurrentVehiculeDisplayed);

        for (int i = 0; i < mVehiculeReference.PartsData.Count; ++i)
        {
            // Dissolve plays on the newly placed part only, or on every part when this placement
            // completed the vehicle.
            if (i == aVehiculePart.m_IndexInArray || mCurrentVehiculeProgression.IsVehiculeFullyBuilded())
            {
                for (int j = 0; j < mVehiculeReference.PartsData[i].m_Mesh.Count; ++j)
                {
                    VehiculePartFX lPartFXComponent = mVehiculeReference.PartsData[i].m_Mesh[j].GetComponent<VehiculePartFX>();
                    if (lPartFXComponent != null)
                    {
                        lPartFXComponent.PlayFXDissolve();
                    }
                }
            }
        }

        if (PartBuilded != null)
        {
            PartBuilded(aVehiculePart);
        }

        // Switch to upgrade mode
        DeleteVehiculePartToBuild();
        // The part copy is destroyed before the celebration starts; the celebration ends by
        // switching back to upgrade view.
        StartCoroutine(PartBuildedCelebration());

        m_UpgradeCount[(int)aVehiculePart.PartType]++;
    }

    /// <summary>
    /// Waits m_BuildWaitTime, 3 s by default, after a normal placement. When the vehicle is now
    /// fully built, it plays the anchor and screen celebrations and waits m_CelebrationTime, 4 s by
    /// default, instead.
    /// </summary>
    private IEnumerator PartBuildedCelebration()
    {
        float lWaitTime = m_BuildWaitTime;
        if (mCurrentVehiculeProgression.IsVehiculeFullyBuilded())
        {
            m_VehiculeAnchor.PlayCelebrationFX(true);
            m_InteractionScreen.PlayCelebration();
            lWaitTime = m_CelebrationTime;
        }

        yield return new WaitForSeconds(lWaitTime);
        SwitchScreenToUpgradeView();
    }

    /// <summary>
    /// Despite its name, this hides nothing: it gives every part its built or unbuilt materials.
    /// Progression entry i is treated as part type i and mapped through GetPartIndex to a PartsData
    /// index; a level of 0 means unbuilt. This relies on m_Parts being ordered by part type value.
    /// </summary>
    private void DeactivatePart()
    {
        for (int i = 0; i < mCurrentVehiculeProgression.m_Parts.Count; i++)
        {
            int lPartIndex = GetPartIndex((EBlueprintVehiclePartType)i);
            if (mCurrentVehiculeProgression.m_Parts[i].CurrentLevel == 0)
            {
                for (int j = 0; j < mVehiculeReference.PartsData[lPartIndex].m_Mesh.Count; ++j)
                {
                    mVehiculeReference.PartsData[lPartIndex].m_Mesh[j].materials = mVehiculeReference.PartsData[lPartIndex].m_NotBuildedMat.ToArray();
                }
            }
            else
            {
                for (int j = 0; j < mVehiculeReference.PartsData[lPartIndex].m_Mesh.Count; ++j)
                {
                    mVehiculeReference.PartsData[lPartIndex].m_Mesh[j].materials = mVehiculeReference.PartsData[lPartIndex].m_BuildedMat.ToArray();
                }
            }
        }
    }

    /// <summary>
    /// Return the index of the vehicule part in the vehicule.
    /// </summary>
    /// <param name="aPartType">A part type.</param>
    /// <returns>The part index.</returns>
    private int GetPartIndex(EBlueprintVehiclePartType aPartType)
    {
        // Linear search over the vehicle's part list. If the type is absent, the index stays 0, so
        // that type's materials would go to the first part.
        List<VehiculePart> lParts = mCurrentVehiculeDisplayed.m_VehiculePart;
        int lPartIndex = 0;
        for (int i = 0; i < lParts.Count; ++i)
        {
            if (lParts[i].PartType == aPartType)
            {
                lPartIndex = i;
                break;
            }
        }

        return lPartIndex;
    }

    private void DestroyPreviousVehicule()
    {
        // The references are cleared right away, so later null checks see the vehicle as gone
        // during the frame in which Destroy is still pending.
        Destroy(mCurrentVehicule);
        mCurrentVehicule = null;
        mVehiculeReference = null;
    }

    /// <summary>
    /// Slides the camera and anchor from their current positions to the given ones over about one
    /// second and, when asked, turns the vehicle's yaw toward 0. Example at 60 fps: after 30 frames
    /// time is about 0.5, so both objects are halfway. The do-while loop always runs at least one
    /// step, and Vector3.Lerp clamps the fraction, so the last frame lands on the targets.
    /// </summary>
    private IEnumerator MoveCameraAndAnchor(Vector3 aAnchorPosition, Vector3 aCameraPosition, bool aResetVehiculeRotation)
    {
        float time = 0;
        // IsActive is flipped once per call, not set, so the moves out and back have to come in
        // pairs to leave it as it was.
        m_VehiculeAnchor.IsActive = !m_VehiculeAnchor.IsActive;

        Vector3 startCameraPosition = MainCamera.transform.position;
        Vector3 startAnchorPosition = m_VehiculeAnchor.transform.position;
        Vector3 startVehiculeRotation = m_VehiculeAnchor.VehiculeTransform.rotation.eulerAngles;
        
        do
        {
            time += Time.deltaTime;
            MainCamera.transform.position = Vector3.Lerp(startCameraPosition, aCameraPosition, time);
            m_VehiculeAnchor.transform.position = Vector3.Lerp(startAnchorPosition, aAnchorPosition, time);
            if(aResetVehiculeRotation)
            {
                // Only local yaw is interpolated, from the starting world yaw to 0; pitch and roll
                // keep their current values.
                m_VehiculeAnchor.VehiculeTransform.localEulerAngles = new Vector3(m_VehiculeAnchor.VehiculeTransform.localEulerAngles.x,
                                                                                  Mathf.Lerp(startVehiculeRotation.y, 0, time),
                                                                                  m_VehiculeAnchor.VehiculeTransform.localEulerAngles.z);
            }
            yield return null;
        } while (time < MOVE_CAMERA_DURATION);
    }
    #endregion
}
