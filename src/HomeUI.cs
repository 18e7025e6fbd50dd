/*
 * Runs the home page. The start-customizing button for the current layout hides the menu manager
 * and raises the new-customization event. On desktop, SetupPrefabs fills contentObject with save
 * entries for up to two quotes. Each entry loads its cover image through a coroutine while the
 * menu spinner shows. RemoveAllSaves clears those entries before a refill.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio {
    public class HomeUI : QuamelioUI {
        [QuamelioHeader]
        [SerializeField] [ReadOnlyInInspector]
        [AutoFindComponent(IncludeInactive = true, Mode = AutoFindMode.Scene)]
        protected HomeHubUI m_HomeHub = null;
        [SerializeField] [ReadOnlyInInspector]
        [AutoFindComponent(IncludeInactive = true, Mode = AutoFindMode.Scene)]
        protected MenuManagerUI m_MenuManager = null;

        [Space(10)]
        [SerializeField] private Button startCustomizingButton_Mobile = null;
        [SerializeField] private Button startCustomizingButton_Desktop = null;
        [QuamelioHeader("Desktop Only", 10, "teal")]
        [SerializeField] private GameObject savePrefab = null;
        [SerializeField] private Transform contentObject = null;
        //=================================================================================

        protected override void OnEnable() {
            base.OnEnable();
            if (Main.layout == Layout.Mobile) {
                startCustomizingButton_Mobile.onClick.AddListener(OnStartCustomizing);
            }
            else if (Main.layout == Layout.Desktop) {
                startCustomizingButton_Desktop.onClick.AddListener(OnStartCustomizing);
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            if (Main.layout == Layout.Mobile) {
                startCustomizingButton_Mobile.onClick.RemoveListener(OnStartCustomizing);
            }
            else if (Main.layout == Layout.Desktop) {
                startCustomizingButton_Desktop.onClick.RemoveListener(OnStartCustomizing);
            }
        }

        public void RemoveAllSaves() {
            // GetComponentsInChildren without includeInactive skips inactive entries and also
            // checks contentObject itself.
            foreach (SaveFilePrefab_Alt currentPrefab in contentObject.GetComponentsInChildren(typeof(SaveFilePrefab_Alt))) {
                Destroy(currentPrefab.gameObject);
            }
        }

        public void SetupPrefabs(List<UserQuote> saves) {
            if (saves.Count > 0) {
                // Only the first two quotes become entries; with five saves, indices 0 and 1 are
                // used.
                for (int i = 0; i < 2 && i < saves.Count; i++) {
                    UserQuote save = saves[i];
                    SaveFilePrefab_Alt saveFile = Instantiate(savePrefab, contentObject).GetComponent<SaveFilePrefab_Alt>();

                    // The data is serialized before the coroutine starts, so both callbacks use
                    // the same string. save and saveFile are declared inside the loop, so each
                    // closure keeps its own pair.
                    string saveData = MiniJSON.Json.Serialize(save.data);

                    // The spinner is turned on once per entry and turned off in each callback.
                    // With two entries, the first callback to finish hides it.
                    EventBridge.Menu.onShowSpinner?.Invoke(true);
                    StartCoroutine(VelvavanWeb.GetCoverPhoto(save.coverImageEndpoint, (Texture2D texture) => {
                        // The sprite covers the whole texture, with a centred pivot and 100 pixels
                        // per unit.
                        Sprite coverPhoto = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100.0f);
                        saveFile.SetupPrefab(saveData, save.name, coverPhoto);
                        EventBridge.Menu.onShowSpinner?.Invoke(false);
                    }, () => {
                        // If the cover cannot be loaded, the entry is set up with no cover photo.
                        saveFile.SetupPrefab(saveData, save.name);
                        EventBridge.Menu.onShowSpinner?.Invoke(false);
                    }));
                }
            }
            else {
                // With an empty list no coroutine runs, so the spinner is turned off here.
                EventBridge.Menu.onShowSpinner?.Invoke(false);
            }
        }
        

        private void OnStartCustomizing() {
            m_MenuManager.Hide();
            EventBridge.Scene.onStartNewCustomization?.Invoke();
        }
    }
}
