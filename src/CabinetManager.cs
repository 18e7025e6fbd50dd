/*
 * Sets up and drives an elevator cabinet configurator scene. Awake shows the default layout,
 * ceiling, handrail, kick and button objects, tags ceilings, rails, floor and every panel with
 * MaterialID components, and writes the default labels into GlobalWebData.quoteData. UI choices
 * arrive through EventBridge events, switch which object of each category is active or assign
 * materials, then refresh the reflection probe and queue an undo snapshot. StoreNewState and
 * StoreSaveData both build an ElevatorStateData from materialStateData, cab size and the
 * pass-through flag. The first pushes it to UndoRedo; the second sends it with quote JSON and
 * eight textures to VelvavanWeb.CreateQuote. The loaded-state methods depend on the MaterialID
 * components that Awake adds.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using MEC;
using Debug = Quamelio.QuamelioLog;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Quamelio
{
    public class CabinetManager : QuamelioMonoBehaviour
    {
        /// <summary>
        /// UpdateReflectionProbe renders this probe and hands the returned value to
        /// renderUtil.SetReflectionID.
        /// </summary>
        [QuamelioHeader]
        [Space(10f)]
        [AutoFindComponent(FinderMode = AutoFindMode.Scene), ReadOnlyInInspector]
        [SerializeField] private ReflectionProbe reflectionProbe = null;
        [AutoFindComponent(FinderMode = AutoFindMode.Scene), ReadOnlyInInspector]
        [SerializeField] private RenderProbeUtil renderUtil = null;

        /// <summary>
        /// Only the active layout's panels are read into materialStateData.materialList.
        /// </summary>
        [Space(10f)]
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private PanelLayoutObject[] layoutObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private CeilingObject[] ceilingObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private LightingObject[] lightingObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private DoorsObject[] doorsObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private HandrailObject[] handrailObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private BumperObject[] bumperObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private RailPositionObject[] railPositionObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.GrandChildren), ReadOnlyInInspector]
        [SerializeField] private KicksObject[] kicksObjects = null;
        [AutoFindComponent(FinderMode = AutoFindMode.ChildRecurse), ReadOnlyInInspector]
        [SerializeField] private ButtonLayoutObject[] buttonObjects = null;
        /// <summary>
        /// OnSetDoorChoices toggles these objects, and their array index is the index used in
        /// passThroughObjectsState.
        /// </summary>
        [AutoFindComponent(FinderMode = AutoFindMode.ChildRecurse), ReadOnlyInInspector]
        [SerializeField] private PassThroughRearObject[] backWallObjectsForPassThrough = null;
        [AutoFindComponent(FinderMode = AutoFindMode.ChildRecurse), ReadOnlyInInspector]
        [SerializeField] private ButtonNonPassThrough[] buttonObjectsForNonPassThrough = null;
        [AutoFindComponent(FinderMode = AutoFindMode.ChildRecurse), ReadOnlyInInspector]
        [SerializeField] private FloorObject floorObject = null;
        [AutoFindComponent(FinderMode = AutoFindMode.ChildRecurse), ReadOnlyInInspector]
        [SerializeField] private CeilingSupportsObject[] ceilingSupports = null;

        [Header("Reference to UI Creation Script")]
        [AutoFindComponent(FinderMode = AutoFindMode.Scene), ReadOnlyInInspector]
        [SerializeField] private CreateMenuItemsUI itemsCreator = null;

        [Header("Camera References")]
        [AutoFindComponent(FinderMode = AutoFindMode.Scene), ReadOnlyInInspector]
        [SerializeField] private MaskingTransforms maskingTransforms = null;

        [AutoFindComponent(FinderMode = AutoFindMode.Child), ReadOnlyInInspector]
        [SerializeField] private WallsParentObject wallsParent = null;

        /// <summary>
        /// Awake compares these defaults with the found objects by reference; the button default is
        /// compared with each object's thisBaseSO rather than with the object.
        /// </summary>
        [Header("Define Default Objects")]
        [SerializeField] private PanelLayoutObject defaultPanelLayout;
        [SerializeField] private CeilingObject defaultCeiling;
        [SerializeField] private HandrailObject defaultHandrail;
        [SerializeField] private KicksObject defaultKick;
        [SerializeField] private ButtonLayoutSO defaultButtonLayout;
        /// <summary>
        /// The running record of current material ids, copied into every undo snapshot and save.
        /// UpdateMaterial, UpdateFlooringMaterial, SetPanelMaterialData, SetOtherMaterialData and
        /// SetLoadedMaterialData write to it.
        /// </summary>
        private MaterialStateData materialStateData = new MaterialStateData();
        [SerializeField] private PanelMaterialSO defaultPanelMat;
        [SerializeField] private CeilingMaterialSO defaultCeilingMat;
        [SerializeField] private FlooringMaterialSO defaultFlooringMat;
        [SerializeField] private HandrailMaterialSO defaultRailMat;

        /// <summary>
        /// The wall material last applied to all panels; OnBaseSOEvent reapplies it when the panel
        /// layout changes, so the newly shown layout gets the same material.
        /// </summary>
        [SerializeField] private BaseClassUI_SO globalMaterialBaseSO;
        [SerializeField] private GameObject quoteObject;

        [SerializeField] private CabSize cabSize;

        /// <summary>
        /// Starts true, so a first non-start call with passThrough true returns early from
        /// OnSetDoorChoices.
        /// </summary>
        private bool isPassThrough = true;
        /// <summary>
        /// Holds the activeSelf of each back wall, captured when switching from non-pass-through to
        /// pass-through and restored when switching back.
        /// </summary>
        private List<bool> passThroughObjectsState = new List<bool>();

        /// <summary>
        /// Holding the running handles lets a new request kill the pending coroutine, so only the
        /// latest request is completed.
        /// </summary>
        private CoroutineHandle newStateCoroutine;
        private CoroutineHandle saveDataCoroutine;
        private UIStateData currentUIState;
        private string currentLayout;
        private QuoteData quoteData;

        private void Awake()
        {
            // Every door is shown here; OnSetDoorChoices later hides or shows only
            // doorsObjects[0].
            foreach (var door in doorsObjects)
            {
                door.gameObject.SetActive(true);
            }

            foreach (var l in layoutObjects)
            {
                // Exactly the default layout stays active, and only its label goes into the quote.
                l.gameObject.SetActive((l == defaultPanelLayout));

                if (l.gameObject.activeSelf)
                {
                    GlobalWebData.quoteData.panelLayout = l.thisBaseSO.label_UI;
                }
            }

            foreach (var c in ceilingObjects)
            {
                c.gameObject.SetActive(c == defaultCeiling);
                // Each ceiling gets its MaterialID here once; SetLoadedMaterialData and
                // SetOtherMaterialData later call GetComponent and depend on it.
                c.gameObject.AddComponent<MaterialID>().SetID(defaultCeilingMat.id);
                c.AssignMaterialToCeilingByID(defaultCeilingMat.id);
            }
            // Seeds the remembered ceiling material, so changing the ceiling design before any
            // material pick reapplies the default material.
            globalCeilingMatSO = defaultCeilingMat;
            foreach (var h in handrailObjects)
            {
                h.gameObject.SetActive(h == defaultHandrail);
            }
            foreach (var b in bumperObjects)
            {
                b.gameObject.SetActive(false);
            }
            foreach (var r in railPositionObjects)
            {
                // Rail objects whose SO is a bumper option start hidden and all others start
                // shown. Each one is tagged with the default rail material id only; no rail
                // material is assigned here.
                if (r.thisBaseSO.optionType == Option.Bumper)
                {
                    r.gameObject.SetActive(false);
                }
                else
                {
                    r.gameObject.SetActive(true);
                }
                r.gameObject.AddComponent<MaterialID>().SetID(defaultRailMat.id);
            }
            foreach (var k in kicksObjects)
            {
                k.gameObject.SetActive(k == defaultKick);
            }
            foreach (var b in buttonObjects)
            {
                b.gameObject.SetActive(b.thisBaseSO == defaultButtonLayout);
                if (b.gameObject.activeSelf)
                {
                    GlobalWebData.quoteData.buttonLayout = b.thisBaseSO.label_UI;
                }
            }
            foreach (var l in lightingObjects)
            {
                l.gameObject.SetActive(false);
            }

            // The floor is tagged with the default id only; no flooring material is assigned here.
            floorObject.gameObject.AddComponent<MaterialID>().SetID(defaultFlooringMat.id);

            // One quote object is placed under the floor; PanelComponentSetup adds one more under
            // each panel.
            Instantiate(quoteObject, floorObject.transform);
            PanelComponentSetup();
        }

        /// <summary>
        /// Paths are resolved relative to this cabinet with transform.Find, and paths that are not
        /// found are skipped. An empty or null materialID leaves the object's MaterialID untouched;
        /// otherwise the id is set, and a MaterialID is added if there is none, but no material is
        /// applied here.
        /// </summary>
        public void SetLoadedObjectStates(List<MaterialObjectState> objectStates)
        {
            if (objectStates == null) return;

            foreach (var state in objectStates)
            {
                var t = transform.Find(state.path);
                if (t == null) continue;

                t.gameObject.SetActive(state.isActive);
                if (!string.IsNullOrEmpty(state.materialID))
                {
                    var mID = t.GetComponent<MaterialID>();
                    if (mID == null) mID = t.gameObject.AddComponent<MaterialID>();
                    mID.SetID(state.materialID);
                }
            }
        }

        /// <summary>
        /// Requires the MaterialID components added in Awake on ceilings, rails and floor.
        /// Ceilings, rails and floor get the saved ids both as material and as tag, and
        /// materialStateData is overwritten with them.
        /// </summary>
        public void SetLoadedMaterialData(ElevatorStateData data)
        {
            foreach (var c in ceilingObjects)
            {
                var mID = c.gameObject.GetComponent<MaterialID>();

                c.AssignMaterialToCeilingByID(data.ceilingMatID);
                mID.SetID(data.ceilingMatID);
            }
            foreach (var r in railPositionObjects)
            {
                var mID = r.gameObject.GetComponent<MaterialID>();
                r.AssignMaterialToRailingByID(data.railingMatID);
                mID.SetID(data.railingMatID);
            }
            var mfID = floorObject.gameObject.GetComponent<MaterialID>();
            floorObject.AssignFlooringMaterialByID(data.floorMatID);
            mfID.SetID(data.floorMatID);
            materialStateData.ceilingMaterial = data.ceilingMatID;
            materialStateData.railMaterial = data.railingMatID;
            materialStateData.floorMaterial = data.floorMatID;

            // The list is rebuilt in mesh-renderer order, the same order SetPanelMaterialData
            // uses, so saved index i always maps back to the same panel.
            materialStateData.materialList.Clear();
            materialStateData.materialList = new List<string>();
            foreach (var l in layoutObjects)
            {
                //If the layout is active
                if (l.gameObject.activeSelf)
                {
                    var renders = l.GetMeshRenderers();
                    var panels = l.GetPanels();

                    //Update each panel in the layout with the saved layouts materialID and add it to the list.
                    for (int i = 0; i < renders.Length; i++)
                    {
                        panels[i].OnAssignMaterialByID(data.matIDList[i]);
                        materialStateData.materialList.Add(data.matIDList[i]);
                    }
                }             
            }
        }

        /// <summary>
        /// Runs for every layout, active or not. Each panel renderer gets a SelectEachPanel, a
        /// MaterialID and its own quote object, then RunAwake is called on the panel before it is
        /// tagged with the default panel material id.
        /// </summary>
        private void PanelComponentSetup()
        {
            foreach (var l in layoutObjects)
            {
                foreach (var renderer in l.GetMeshRenderers())
                {
                    var panel = renderer.gameObject.AddComponent<SelectEachPanel>();
                    var id = renderer.gameObject.AddComponent<MaterialID>();
                    Instantiate(quoteObject, renderer.transform);
                    panel.RunAwake();
                    id.SetID(defaultPanelMat.id);
                }
            }
        }

        #region UNDO REDO
        public void SetStartingUndoState(bool isNewCustomization, bool useDefaults)
        {
            Timing.RunCoroutine(StartingUndoRoutine(isNewCustomization, useDefaults));
        }

        /// <summary>
        /// Snapshots the current panel and other material ids, refreshes the probe and queues the
        /// starting undo state before any frame passes.
        /// </summary>
        private IEnumerator<float> StartingUndoRoutine(bool isNewCustomization, bool useDefaults)
        {
            UIEventBridge.OnSetStartingUndoState?.Invoke();
            SetPanelMaterialData(useDefaults);
            SetOtherMaterialData(useDefaults);
            UpdateReflectionProbe();
            RunStateSaver(true);
            currentUIState = new UIStateData();
            currentUIState.SetUIStateData();

            if (isNewCustomization)
                EventBridge.Scene.onDesignSceneStart?.Invoke();

            // StoreNewState adds its state only after its second frame wait, so these four waits
            // let the queued starting snapshot be stored before the undo index and buttons are
            // reset below.
            yield return Timing.WaitForOneFrame;
            yield return Timing.WaitForOneFrame;
            yield return Timing.WaitForOneFrame;
            yield return Timing.WaitForOneFrame;
            if (isNewCustomization)
            {
                EventBridge.UX.onSetStartingCeilingDesktop?.Invoke();
                UndoRedo.undoIndex = -1;
                EventBridge.UX.onSetUndoButtonState?.Invoke(false);
                yield return Timing.WaitForOneFrame;
                yield return Timing.WaitForOneFrame;
            }
            // An index below 1 leaves no earlier state to return to, so undo stays disabled.
            if (UndoRedo.undoIndex < 1)
            {
                EventBridge.UX.onSetUndoButtonState?.Invoke(false);
            }
        }
        #endregion

        #region Update Visibility
        public void UpdateReflectionProbe()
        {
            renderUtil.SetReflectionID(reflectionProbe.RenderProbe());
        }

        /// <summary>
        /// Applies the flooring material and records its id for the next snapshot.
        /// </summary>
        private void UpdateFlooringMaterial(BaseClassUI_SO baseSO)
        {
            floorObject.AssignFlooringMaterial(baseSO);
            materialStateData.floorMaterial = baseSO.id;
        }

        /// <summary>
        /// Wall materials go to the selected panels, or to every layout when no panel is selected.
        /// Ceiling and rail materials go only to active objects, but the id is recorded regardless.
        /// Option types other than these three are ignored. The wall branch does not touch
        /// materialStateData; OnBaseSOEvent rebuilds the panel list afterwards from the panels'
        /// MaterialID components.
        /// </summary>
        private void UpdateMaterial(BaseClassUI_SO baseSO)
        {
            if (baseSO.optionType == Option.Wall)
            {
                //Wall
                bool anyPanelSelected = false;

                // Looks for selected panels among the scene's active Transforms, so the cost grows
                // with the size of the scene.
                foreach (var panel in Transform.FindObjectsOfType<Transform>())
                {
                    var iSelectable = panel.GetComponent<ISelectable>();

                    if (iSelectable != null && iSelectable.GetIsSelected())
                    {
                        iSelectable.OnAssignMaterialByID(baseSO.id);
                        anyPanelSelected = true;
                    }
                }

                // globalMaterialBaseSO changes only when no panel was selected, so a per-panel
                // pick is not reapplied on a later layout change.
                if (!anyPanelSelected)
                {
                    foreach (var l in layoutObjects)
                    {
                        l.AssignMaterialToPanel(baseSO);
                        globalMaterialBaseSO = baseSO;
                    }
                }
            }
            else if (baseSO.optionType == Option.Ceiling)
            {
                //Ceiling
                foreach (var c in ceilingObjects)
                {
                    if (c.gameObject.activeSelf)
                    {
                        c.AssignMaterialToCeiling(baseSO.material, baseSO.id);
                    }
                }
                materialStateData.ceilingMaterial = baseSO.id;
            }
            else if (baseSO.optionType == Option.RailMaterial)
            {
                //Rails
                foreach (var r in railPositionObjects)
                {
                    if (r.gameObject.activeSelf)
                    {
                        r.AssignMaterialToRailing(baseSO.material, baseSO.id);
                    }
                }
                materialStateData.railMaterial = baseSO.id;
            }
        }

        /// <summary>
        /// Shows exactly the objects whose thisBaseSO is baseSO by reference and hides every other
        /// one; if none match, the whole category ends up hidden. The typed arrays are passed in
        /// through array covariance.
        /// </summary>
        private void UpdateVisibility(BaseClassUI_SO baseSO, IList<ElevatorObjectBase> objectList)
        {
            foreach (var o in objectList)
            {
                o.gameObject.SetActive(o.thisBaseSO == baseSO);
            }
        }

        /// <summary>
        /// Only matching objects are toggled and the rest are left as they are, so several objects
        /// of one category can be on at once.
        /// </summary>
        private void UpdateVisibilityBasedOnBool(BaseClassUI_SO baseSO, IList<ElevatorObjectBase> objectList, bool isOn)
        {
            foreach (var o in objectList)
            {
                if (o.thisBaseSO == baseSO)
                {
                    o.gameObject.SetActive(isOn);
                }
            }
        }
        #endregion

        #region Events
        private void OnEnable()
        {
            EventBridge.Cabinet.onBaseSOItemEvent += OnBaseSOEvent;
            EventBridge.Cabinet.onSetBaseSOBasedOnBool += OnSetBaseSOBasedOnBool;
            EventBridge.Scene.onFetchCabinet += OnFetchCabinet;
            EventBridge.Server.onSaveSaveData += OnSaveSaveData;
            // The cab size is written to the quote on every enable; SetCabSize changes only the
            // field.
            GlobalWebData.quoteData.cabinetSize = cabSize.ToString();
        }

        private void OnDisable()
        {
            EventBridge.Cabinet.onBaseSOItemEvent -= OnBaseSOEvent;
            EventBridge.Cabinet.onSetBaseSOBasedOnBool -= OnSetBaseSOBasedOnBool;
            EventBridge.Scene.onFetchCabinet -= OnFetchCabinet;
            EventBridge.Server.onSaveSaveData -= OnSaveSaveData;
        }

        /// <summary>
        /// The last chosen ceiling material, reapplied when the ceiling design changes so the newly
        /// shown ceiling gets it.
        /// </summary>
        BaseClassUI_SO globalCeilingMatSO;
        /// <summary>
        /// Dispatches on the SO's runtime type, and the first matching branch wins. Every call,
        /// including unhandled types, then rebuilds the panel id list and refreshes the probe. It
        /// queues an undo snapshot unless the change comes from undo or redo, so replaying history
        /// does not push new states.
        /// </summary>
        private void OnBaseSOEvent(BaseClassUI_SO baseSO, bool isUndoAction)
        {
            if (baseSO is PanelLayoutSO)
            {
                UpdateVisibility(baseSO, layoutObjects);
                EventBridge.UX.onFlashOutlines.Invoke();
                UpdateMaterial(globalMaterialBaseSO);
                GlobalWebData.quoteData.panelLayout = baseSO.label_UI;
            }
            else if (baseSO is CeilingDetailsSO)
            {
                UpdateVisibility(baseSO, ceilingObjects);
                UpdateMaterial(globalCeilingMatSO);
                SetCeilingSupports(baseSO);
            }
            else if (baseSO is PanelMaterialSO)
            {
                UpdateMaterial(baseSO);
            }
            else if (baseSO is CeilingMaterialSO)
            {
                UpdateMaterial(baseSO);
                globalCeilingMatSO = baseSO;
                GlobalWebData.quoteData.ceilingTexture = baseSO.label_UI;
            }
            else if (baseSO is HandrailMaterialSO)
            {
                // One handrail material label is written to both the handrail and bumper quote
                // fields.
                UpdateMaterial(baseSO);
                GlobalWebData.quoteData.handrailTexture = baseSO.label_UI;
                GlobalWebData.quoteData.bumperTexture = baseSO.label_UI;
            }
            else if (baseSO is FlooringMaterialSO)
            {
                UpdateFlooringMaterial(baseSO);
            }
            else if (baseSO is HandrailDetailsSO)
            {
                UpdateVisibility(baseSO, handrailObjects);
            }
            else if (baseSO is BumperDetailsSO)
            {
                UpdateVisibility(baseSO, bumperObjects);
            }
            else if (baseSO is RailPositionSO)
            {
                UpdateVisibility(baseSO, railPositionObjects);
            }
            else if (baseSO is KicksSO)
            {
                UpdateVisibility(baseSO, kicksObjects);
            }
            else if (baseSO is ButtonLayoutSO)
            {
                UpdateVisibility(baseSO, buttonObjects);
                GlobalWebData.quoteData.buttonLayout = baseSO.label_UI;
            }
            else if (baseSO is OptionalTrimSO)
            {
                
            }

            SetPanelMaterialData();
            UpdateReflectionProbe();
            if (!isUndoAction) RunStateSaver(false);
        }

        /// <summary>
        /// Reads each panel's MaterialID in renderer order from every active layout, so every panel
        /// needs the MaterialID added in PanelComponentSetup. If two layouts were active, their ids
        /// would be concatenated.
        /// </summary>
        private void SetPanelMaterialData(bool useDefaults = true)
        {
            materialStateData.materialList.Clear();
            materialStateData.materialList = new List<string>();

            foreach (var l in layoutObjects)
            {
                //If the layout is active
                if (l.gameObject.activeSelf)
                {
                    foreach (var renderer in l.GetMeshRenderers())
                    {
                        var mID = renderer.gameObject.GetComponent<MaterialID>();
                        materialStateData.materialList.Add(mID.GetID());
                    }
                }
            }
        }

        /// <summary>
        /// When several ceilings or rails are active, the last one in array order supplies the id.
        /// For example, with rails A inactive and B and C active, C's id is kept. If none is
        /// active, the previous value stays.
        /// </summary>
        private void SetOtherMaterialData(bool useDefaults = true)
        {
            foreach (var c in ceilingObjects)
            {
                if (c.gameObject.activeSelf)
                {
                    var mID = c.gameObject.GetComponent<MaterialID>();
                    materialStateData.ceilingMaterial = mID.GetID();
                }
            }
            foreach (var r in railPositionObjects)
            {
                if (r.gameObject.activeSelf)
                {
                    var mID = r.gameObject.GetComponent<MaterialID>();
                    materialStateData.railMaterial = mID.GetID();
                }
            }
            var mfID = floorObject.gameObject.GetComponent<MaterialID>();
            materialStateData.floorMaterial = mfID.GetID();
        }

        /// <summary>
        /// Like OnBaseSOEvent, but it only toggles matching objects and does not rebuild the panel
        /// material list.
        /// </summary>
        private void OnSetBaseSOBasedOnBool(BaseClassUI_SO baseSO, bool isOn, bool isUndoAction)
        {
            if (baseSO is LightingSO)
            {
                UpdateVisibilityBasedOnBool(baseSO, lightingObjects, isOn);
            }
            else if (baseSO is RailPositionSO)
            {
                UpdateVisibilityBasedOnBool(baseSO, railPositionObjects, isOn);
            }
            else if (baseSO is KicksSO)
            {
                UpdateVisibilityBasedOnBool(baseSO, kicksObjects, isOn);
            }

            UpdateReflectionProbe();
            if (!isUndoAction) RunStateSaver(false);
        }

        /// <summary>
        /// Returns early when the mode is unchanged, unless this is the start setup. Switching to
        /// non-pass-through shows back walls not flagged startsDisabled, hides door 0, restores the
        /// saved state of back walls that carry a RailPositionObject, and hides the
        /// non-pass-through buttons. Switching to pass-through hides all back walls, shows door 0
        /// and the buttons, and first captures the walls' states if the previous mode was
        /// non-pass-through.
        /// </summary>
        public void OnSetDoorChoices(bool passThrough, bool isStartSetup)
        {
            if(passThrough == isPassThrough && !isStartSetup)
            {
                return;
            }

            if(passThrough == false)
            {
                foreach (var backWall in backWallObjectsForPassThrough)
                {
                    if (backWall.startsDisabled)
                    {
                        backWall.gameObject.SetActive(false);
                    }
                    else
                    {
                        backWall.gameObject.SetActive(true);
                    }
                }
                doorsObjects[0].gameObject.SetActive(false);

                // The list stays empty until a switch from non-pass-through to pass-through has
                // happened, because isPassThrough starts true. Until then no restore happens.
                if(passThroughObjectsState.Count > 0)
                {
                    for (int i = 0; i < backWallObjectsForPassThrough.Length; i++)
                    {
                        if (backWallObjectsForPassThrough[i].GetComponent<RailPositionObject>())
                        {
                            backWallObjectsForPassThrough[i].gameObject.SetActive(passThroughObjectsState[i]);
                        }
                    }
                }

                foreach (var obj in buttonObjectsForNonPassThrough)
                {
                    obj.gameObject.SetActive(false);
                }
            }
            else
            {
                // States are captured only when leaving non-pass-through, and before the walls are
                // hidden. Index i matches backWallObjectsForPassThrough[i], which is the index the
                // restore loop reads.
                if (!isPassThrough) passThroughObjectsState.Clear();
                foreach (var backWall in backWallObjectsForPassThrough)
                {
                    if (!isPassThrough) passThroughObjectsState.Add(backWall.gameObject.activeSelf);
                    backWall.gameObject.SetActive(!passThrough);
                    doorsObjects[0].gameObject.SetActive(passThrough);
                }
                foreach (var obj in buttonObjectsForNonPassThrough)
                {
                    obj.gameObject.SetActive(true);
                }
            }

            isPassThrough = passThrough;
            GlobalWebData.quoteData.passThrough = isPassThrough ? "Yes" : "No";

        }

        /// <summary>
        /// The ref parameter lets whoever raises onFetchCabinet receive this instance.
        /// </summary>
        private void OnFetchCabinet(ref CabinetManager cabinetManager)
        {
            cabinetManager = this;
        }

        /// <summary>
        /// A call while a snapshot is pending kills it and starts over. For example, two changes in
        /// the same frame store one state, built from the later change.
        /// </summary>
        private void RunStateSaver(bool isStartState)
        {
            if (!Timing.IsRunning(newStateCoroutine))
            {
                newStateCoroutine = Timing.RunCoroutine(StoreNewState(isStartState));
            }
            else
            {
                Timing.KillCoroutines(newStateCoroutine);
                newStateCoroutine = Timing.RunCoroutine(StoreNewState(isStartState));
            }
        }
        /// <summary>
        /// Rebinds the handle to this coroutine, then waits a frame so the scene changes made by
        /// the triggering event have settled before they are read.
        /// </summary>
        private IEnumerator<float> StoreNewState(bool isStartState)
        {
            newStateCoroutine = Timing.Instance.currentCoroutine;
            yield return Timing.WaitForOneFrame;

            var index = UndoRedo.undoIndex;
            // When the undo index is not at the last stored state, for example index 1 of 4
            // states, RemoveElevatorState is called with the next index (2), and redo is disabled.
            if (index < UndoRedo.elevatorStates.Count - 1)
            {
                UndoRedo.RemoveElevatorState(index + 1);
            }

            EventBridge.UX.onSetRedoButtonState?.Invoke(false);
           
            ElevatorStateData data = new ElevatorStateData();
            data.SetCabSize(cabSize);
            data.SetObjectStates();
            data.SetMaterialStates(materialStateData);
            data.SetIsPassThrough(isPassThrough);
            data.SetUIStateData();
            currentUIState = data.uiData;

            yield return Timing.WaitForOneFrame;
            UndoRedo.AddElevatorState(data);
            // Undo is enabled only when the index after adding is above 0, meaning there is an
            // earlier state to return to.
            if (UndoRedo.undoIndex > 0)
            {
                EventBridge.UX.onSetUndoButtonState?.Invoke(true);
            }
            else
            {
                EventBridge.UX.onSetUndoButtonState?.Invoke(false);
            }

            //This is to make sure in the server that the rail material is loaded on the first state
            if (isStartState && Main.layout == Layout.Desktop)
            {
                // The prefab type is set on data only after it has been added to UndoRedo.
                data.uiData.prefabType = "rail_material";
            }
            data.SetQuoteData(GlobalWebData.quoteData);
            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// Uses the same kill-and-restart pattern as RunStateSaver, so only the latest save request
        /// in flight reaches the server.
        /// </summary>
        private void OnSaveSaveData(string filename, string date, List<Texture2D> textures, bool submit)
        {
            if (!Timing.IsRunning(saveDataCoroutine))
            {
                saveDataCoroutine = Timing.RunCoroutine(StoreSaveData(filename, date, textures, submit));
            }
            else
            {
                Timing.KillCoroutines(saveDataCoroutine);
                saveDataCoroutine = Timing.RunCoroutine(StoreSaveData(filename, date, textures, submit));
            }
        }

        /// <summary>
        /// Builds the same snapshot as StoreNewState, without touching undo history, then adds file
        /// name, timestamp and quote data. Both JSON strings are logged and sent with textures[0]
        /// to textures[7], so at least eight textures are required.
        /// </summary>
        private IEnumerator<float> StoreSaveData(string filename, string date, List<Texture2D> textures, bool submit)
        {
            saveDataCoroutine = Timing.Instance.currentCoroutine;
            yield return Timing.WaitForOneFrame;

            ElevatorStateData data = new ElevatorStateData();
            data.SetCabSize(cabSize);
            data.SetObjectStates();
            data.SetMaterialStates(materialStateData);
            data.SetIsPassThrough(isPassThrough);
            data.SetUIStateData();
            yield return Timing.WaitForOneFrame;

            data.SetQuoteData(GlobalWebData.quoteData);
            data.fileName = filename;
            data.timeStamp = date;

            // JsonUtility serializes only the fields it supports, and true makes the output
            // indented.
            string json = UnityEngine.JsonUtility.ToJson(data, true);
            UnityEngine.Debug.Log(json);

            string quoteJson = UnityEngine.JsonUtility.ToJson(data.GetQuoteData(), true);
            UnityEngine.Debug.Log(quoteJson);
            
            VelvavanWeb.CreateQuote(GlobalWebData.user, filename, json, quoteJson, submit, textures[0], textures[1], textures[2], textures[3], textures[4], textures[5], textures[6], textures[7],
                () =>
                {
                    EventBridge.Menu.onShowHideMenu?.Invoke(typeof(NameSaveFileUI), false);
                    EventBridge.Menu.onShowHideMenu?.Invoke(typeof(SubmitSaveFileUI), false);
                    EventBridge.Server.onReloadSaves?.Invoke();
                    if (submit) EventBridge.Server.onSuccessfulSubmission?.Invoke();
                }, 
                (UnityWebRequest request, string error, QuamelioWeb.JsonResult jsonResult, object callbackData) =>
                {
                    EventBridge.Menu.onShowSpinner(false);
                    QuamelioLog.LogError(error);
                });

            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// The Ceiling and NA options show all supports, and SupportFront or SupportBack shows only
        /// the supports with that option. Any other option type leaves the supports unchanged.
        /// </summary>
        private void SetCeilingSupports(BaseClassUI_SO baseSO)
        {
            if(baseSO.optionType == Option.Ceiling || baseSO.optionType == Option.NA) 
            {
                foreach (var cs in ceilingSupports)
                {
                    cs.gameObject.SetActive(true);
                }
            }
            else if (baseSO.optionType == Option.SupportFront) 
            {
                foreach (var cs in ceilingSupports)
                {
                    if (cs.option == Option.SupportFront)
                    {
                        cs.gameObject.SetActive(true);
                    }
                    else
                    {
                        cs.gameObject.SetActive(false);
                    }
                }
            }
            else if (baseSO.optionType == Option.SupportBack)
            {
                foreach (var cs in ceilingSupports)
                {
                    if (cs.option == Option.SupportBack)
                    {
                        cs.gameObject.SetActive(true);
                    }
                    else
                    {
                        cs.gameObject.SetActive(false);
                    }
                }
            }
        }
        #endregion
        #region Getters and Setters

        public MaskingTransforms GetMaskingTransforms()
        {
            return maskingTransforms;
        }

        public WallsParentObject GetWallsParentObject()
        {
            return wallsParent;
        }

        /// <summary>
        /// Returns the array itself, so any change a caller makes is seen by this manager.
        /// </summary>
        public PanelLayoutObject[] GetPanelLayoutObjects()
        {
            return layoutObjects;
        }

        public CeilingObject[] GetCeilingObjects()
        {
            return ceilingObjects;
        }

        public RailPositionObject[] GetRailPositionObjects()
        {
            return railPositionObjects;
        }

        public ButtonLayoutObject[] GetButtonLayoutObjects()
        {
            return buttonObjects;
        }

        public FloorObject GetFloorObject()
        {
            return floorObject;
        }
        
        public bool GetIsPassThrough()
        {
            return isPassThrough;
        }

        /// <summary>
        /// Used by the next snapshot or save; the quote's cabinetSize is written only in OnEnable.
        /// </summary>
        public void SetCabSize(CabSize size)
        {
            this.cabSize = size;
        }

        public CabSize GetCabSize()
        {
            return cabSize;
        }

        /// <summary>
        /// Set by StartingUndoRoutine, StoreNewState and SetCurrentUIData.
        /// </summary>
        public UIStateData GetCurrentUIData()
        {
            return currentUIState;
        }
        public void SetCurrentUIData(UIStateData data)
        {
            currentUIState = data;
        }
        public void SetCurrentLayout(string layout)
        {
            this.currentLayout = layout;
        }

        public string GetCurrentLayout()
        {
            return currentLayout;
        }
        #endregion
    }
}
