/*
 * Keeps one CabinetManager among its child cabinets active at a time, and serves the shared
 * outline settings. Awake hides every cabinet and registers the onGetOutlineSetup reply that
 * SelectEachPanel uses to fetch panelPropertiesSO. Loading save data activates the cabinet whose
 * size matches, then waits one MEC frame before replaying the starting-config event and pushing
 * UI, object-state, material and quote data into it. Starting-config requests switch cabinets only
 * when the target is inactive, and that same test decides whether an undo start state is recorded.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Quamelio
{
    public class SelectionManager : QuamelioMonoBehaviour
    {
        [QuamelioHeader(null, 0, null, true)]
        [AutoFindComponent(AutoFindMode.Child,true,null,false,false,true)]
        [SerializeField]
        [ReadOnlyInInspector]
        private CabinetManager[] cabinetManagers;

        [Header("Selectable Panel Parameters")]
        [SerializeField]
        private PanelSelectPropertiesSO panelPropertiesSO;

        private void Awake()
        {
            foreach (CabinetManager cabManager in cabinetManagers)
            {
                if (cabManager != null)
                {
                    cabManager.gameObject.SetActive(false);
                }
            }

            // Registered in Awake and removed in OnDestroy rather than in OnEnable and OnDisable,
            // so panels can still fetch settings while this object is disabled.
            EventBridge.UX.onGetOutlineSetup += OnGetOutlineSetup;
        }

        private void OnEnable()
        {
            EventBridge.Scene.onStartingConfig += OnSetStartingConfiguration;
            EventBridge.Server.onLoadSaveData += OnLoadSaveData;
        }

        private void OnDisable()
        {
            EventBridge.Scene.onStartingConfig -= OnSetStartingConfiguration;
            EventBridge.Server.onLoadSaveData -= OnLoadSaveData;
        }

        private void OnDestroy()
        {
            EventBridge.UX.onGetOutlineSetup -= OnGetOutlineSetup;
        }


        /// <summary>
        /// Hides every cabinet, then activates each one whose size equals the saved size; if
        /// several match, the last becomes newCab. If none match, all cabinets stay hidden and
        /// newCab is passed on as null.
        /// </summary>
        public void OnLoadSaveData(ElevatorStateData data)
        {
            CabinetManager newCab = null;

            foreach (CabinetManager cab in cabinetManagers)
            {
                if (cab != null)
                {
                    cab.gameObject.SetActive(false);
                }
            }
            foreach (CabinetManager cab in cabinetManagers)
            {
                if (cab != null && cab.GetCabSize() == data.GetCabSize())
                {
                    cab.gameObject.SetActive(true);
                    newCab = cab;
                }
            }

            Timing.RunCoroutine(RunLoadingofData(data, newCab));
        }

        private IEnumerator<float> RunLoadingofData(ElevatorStateData data, CabinetManager newCab)
        {
            List<MaterialObjectState> objectMaterials = data.GetObjectStates();

            // MEC treats float.NegativeInfinity as waiting one frame, giving the newly activated
            // cabinet a frame to start before data is applied to it.
            yield return float.NegativeInfinity;

            // Raised with useDefaults false. Because newCab is already active, this manager's own
            // OnSetStartingConfiguration, when subscribed, finds shouldSetUndoState false: it
            // switches nothing and records no undo start state, but still applies the saved door
            // mode.
            EventBridge.Scene.onStartingConfig?.Invoke(newCab, data.isPassThrough, false);
            newCab.SetCurrentUIData(data.uiData);
            newCab.SetLoadedObjectStates(objectMaterials);
            newCab.SetLoadedMaterialData(data);
            // The cabinet gets its UI data, object states and material data first, and only then
            // is the UI event raised and the global quote data replaced.
            UIEventBridge.OnGetUIData?.Invoke(data.uiData);
            GlobalWebData.quoteData = data.GetQuoteData();
        }


        /// <summary>
        /// Example: asking for an inactive cabinet hides all of them, shows it and passes true to
        /// SetStartingUndoState, while asking for the one already active leaves visibility alone
        /// and passes false.
        /// </summary>
        public void OnSetStartingConfiguration(CabinetManager cabToEnable, bool doorMode, bool useDefaults)
        {
            bool shouldSetUndoState = !cabToEnable.gameObject.activeSelf;

            if (shouldSetUndoState)
            {
                // Toggle this cabinet on, turn others off.
                foreach (CabinetManager cabManager in cabinetManagers)
                {
                    if (cabManager != null)
                    {
                        cabManager.gameObject.SetActive(false);
                    }
                }
                cabToEnable.gameObject.SetActive(true);
            }

            // Apply configuration settings to switch between thru and 1 door cab.
            cabToEnable.OnSetDoorChoices(doorMode, true);

            cabToEnable.SetStartingUndoState(shouldSetUndoState, useDefaults);
        }

        /// <summary>
        /// Ref handler that writes this manager's settings into the caller's variable.
        /// </summary>
        private void OnGetOutlineSetup(ref PanelSelectPropertiesSO panelSelect)
        {
            panelSelect = panelPropertiesSO;
        }

        public CabinetManager[] GetCabinetManagers()
        {
            return cabinetManagers;
        }
    }
}
