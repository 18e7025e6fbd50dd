/*
 * Builds the design menu's option entries from lists of ScriptableObjects, then shows, hides and
 * filters them as events arrive. Start picks a path from Main.layout: on mobile every entry goes
 * under one shared content parent and stays hidden until a category is chosen; on desktop each
 * category gets its own parent and stays visible. Every instance is kept in itemPrefabs, and the
 * components of the six prefab assets go into itemMasters so a category can be looked up by ID.
 * The handlers hooked up in OnEnable then work only on these two lists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MEC;
using System.Collections.Generic;
using System;

namespace Quamelio
{
    public class CreateMenuItemsUI : QuamelioMonoBehaviour
    {
        /// <summary>
        /// Source ScriptableObjects, one list per category; each entry becomes one UI option in
        /// list order, and index 0 of each list starts switched on.
        /// </summary>
        [field: Header("Clear and ReAdd SO's as needed.")]
        [field: Space(10)]
        [field: SerializeField] public List<BaseClassUI_SO> panelDetails { get; private set; }
        [field: SerializeField] public List<BaseClassUI_SO> panelTextures { get; private set; }
        [field: SerializeField] public List<BaseClassUI_SO> ceilingTextures { get; private set; }
        [field: SerializeField] public List<BaseClassUI_SO> flooringTextures { get; private set; }
        [field: SerializeField] public List<BaseClassUI_SO> handrailTextures { get; private set; }
        [field: SerializeField] public List<BaseClassUI_SO> buttonLayouts { get; private set; }

        /// <summary>
        /// Used only by the mobile path, where all six categories share this one parent and are
        /// told apart by component type.
        /// </summary>
        [Header("Content Object in UI Scroll View")]
        [SerializeField] Transform contentParent;

        /// <summary>
        /// Each prefab must carry its category's item component: the mobile path asks for the
        /// concrete type, while the desktop path and SetUpMasterPrefabs ask for
        /// ItemPrefabBaseClass.
        /// </summary>
        [Header("UI Item Prefabs")]
        [SerializeField] GameObject panelLayoutPrefab;
        [SerializeField] GameObject panelMaterialPrefab;
        [SerializeField] GameObject ceilingMaterialPrefab;
        [SerializeField] GameObject flooringMaterialPrefab;
        [SerializeField] GameObject handrailMaterialPrefab;
        [SerializeField] GameObject buttonLayoutPrefab;

        /// <summary>
        /// One group per category, so switching an entry on switches the others in that group off.
        /// </summary>
        [Header("UI Toggle Groups")]
        [SerializeField] ToggleGroup panelLayoutToggleGroup;
        [SerializeField] ToggleGroup panelMaterialToggleGroup;
        [SerializeField] ToggleGroup ceilingMaterialToggleGroup;
        [SerializeField] ToggleGroup flooringMaterialToggleGroup;
        [SerializeField] ToggleGroup handrailMaterialToggleGroup;
        [SerializeField] ToggleGroup buttonLayoutToggleGroup;

        [Header("Extra Fields for Modifying")]
        [SerializeField] TMP_Text titleText;

        /// <summary>
        /// Desktop-only parents, one per category; each is also the RectTransform that
        /// SetContentToLeft moves once its entries exist.
        /// </summary>
        [Header("Content Objects in UI Scroll View - Desktop Layout")]
        [SerializeField] Transform contentParent_Handrail;
        [SerializeField] Transform contentParent_Ceiling;
        [SerializeField] Transform contentParent_PanelLayout;
        [SerializeField] Transform contentParent_PanelMat;
        [SerializeField] Transform contentParent_Flooring;
        [SerializeField] Transform contentParent_Buttons;


        CabinetManager cabinetManager;

        /// <summary>
        /// Holds every entry instantiated in Start, across all categories; it is null until Start
        /// runs, while the subscriptions made in OnEnable already exist, which is why
        /// OnSetStartingUndoState checks for null.
        /// </summary>
        List<ItemPrefabBaseClass> itemPrefabs;
        /// <summary>
        /// Components read from the prefab assets themselves, not from instances; used only to turn
        /// an ID into a title, a type and a ScriptableObject.
        /// </summary>
        List<ItemPrefabBaseClass> itemMasters = new List<ItemPrefabBaseClass>();

        #region Mobile Layout UI
        /// <summary>
        /// Six loops of the same shape, all parenting to contentParent. Each entry gets its
        /// ScriptableObject and toggle group, the first is switched on, and every entry is then
        /// deactivated until a category is selected. itemPrefabs fills in the order panel layouts,
        /// panel materials, ceiling, flooring, handrail, button layouts.
        /// </summary>
        void SetupPrefabsUI_Mobile()
        {
            // Setup Panel Layouts..................................................
            for (int i = 0; i < panelDetails.Count; i++)
            {
                var item = panelDetails[i];
                GameObject layoutOption = Instantiate(panelLayoutPrefab, contentParent);
                var layoutItemPrefab = layoutOption.GetComponent<LayoutItemPrefab>();

                layoutItemPrefab.InstantiateScriptableObject(item);
                layoutItemPrefab.AssignToggleGroup(panelLayoutToggleGroup);

                // The group is assigned just above, so the first entry turns on as a member of its
                // category's group and becomes that category's starting selection.
                if (i == 0)
                    layoutItemPrefab.GetToggle().isOn = true;

                layoutOption.SetActive(false);

                itemPrefabs.Add(layoutItemPrefab);
            }

            // Setup Panel Material.................................................
            for (int i = 0; i < panelTextures.Count; i++)
            {
                var item = panelTextures[i];
                GameObject panelOption = Instantiate(panelMaterialPrefab, contentParent);
                var materialItemPrefab = panelOption.GetComponent<PanelMaterialItemPrefab>();

                materialItemPrefab.InstantiateScriptableObject(item);
                materialItemPrefab.AssignToggleGroup(panelMaterialToggleGroup);

                if (i == 0)
                    materialItemPrefab.GetToggle().isOn = true;

                panelOption.SetActive(false);

                itemPrefabs.Add(materialItemPrefab);
            }

            // Setup Ceiling Materials..............................................
            for (int i = 0; i < ceilingTextures.Count; i++)
            {
                var item = ceilingTextures[i];
                GameObject ceilingOption = Instantiate(ceilingMaterialPrefab, contentParent);
                var materialItemPrefab = ceilingOption.GetComponent<CeilingMaterialItemPrefab>();

                materialItemPrefab.InstantiateScriptableObject(item);
                materialItemPrefab.AssignToggleGroup(ceilingMaterialToggleGroup);

                if (i == 0)
                    materialItemPrefab.GetToggle().isOn = true;

                ceilingOption.SetActive(false);

                itemPrefabs.Add(materialItemPrefab);
                
            }

            // Setup Flooring Materials.............................................
            for (int i = 0; i < flooringTextures.Count; i++)
            {
                var item = flooringTextures[i];
                GameObject flooringOption = Instantiate(flooringMaterialPrefab, contentParent);
                var materialItemPrefab = flooringOption.GetComponent<FlooringItemPrefab>();

                materialItemPrefab.InstantiateScriptableObject(item);

                materialItemPrefab.AssignToggleGroup(flooringMaterialToggleGroup);


                if (i == 0)
                    materialItemPrefab.GetToggle().isOn = true;

                flooringOption.SetActive(false);

                itemPrefabs.Add(materialItemPrefab);
            }

            // Setup Handrail Material..............................................
            for (int i = 0; i < handrailTextures.Count; i++)
            {
                var item = handrailTextures[i];
                GameObject railOption = Instantiate(handrailMaterialPrefab, contentParent);
                var materialItemPrefab = railOption.GetComponent<HandrailMaterialItemPrefab>();

                materialItemPrefab.InstantiateScriptableObject(item);

                materialItemPrefab.AssignToggleGroup(handrailMaterialToggleGroup);

                if (i == 0)
                    materialItemPrefab.GetToggle().isOn = true;

                railOption.SetActive(false);

                itemPrefabs.Add(materialItemPrefab);
            }

            // Setup Button Layouts.................................................
            for (int i = 0; i < buttonLayouts.Count; i++)
            {
                var item = buttonLayouts[i];
                GameObject buttonOption = Instantiate(buttonLayoutPrefab, contentParent);
                var buttonItemPrefab = buttonOption.GetComponent<ButtonLayoutPrefab>();

                buttonItemPrefab.InstantiateScriptableObject(item);

                buttonItemPrefab.AssignToggleGroup(buttonLayoutToggleGroup);

                if (i == 0)
                    buttonItemPrefab.GetToggle().isOn = true;

                buttonOption.SetActive(false);

                itemPrefabs.Add(buttonItemPrefab);
            }
        }
        #endregion

        #region Desktop Layout UI
        /// <summary>
        /// Every category is built by the same local function into its own parent, and entries stay
        /// active, so all categories show at once. The calls put handrail before flooring, so
        /// itemPrefabs order differs from the mobile path.
        /// </summary>
        void SetupPrefabsUI_Desktop()
        {
            void DoSetupPrefabs(GameObject prefab, Transform contentTransform, List<BaseClassUI_SO> baseSO, ToggleGroup toggleGroup)
            {
                // The whole body, including the repositioning, runs only when
                // contentParent_PanelLayout is assigned, whichever category's parent was passed
                // in.
                if (contentParent_PanelLayout != null)
                {
                    for (int i = 0; i < baseSO.Count; i++)
                    {
                        var item = baseSO[i];
                        GameObject option = Instantiate(prefab, contentTransform);
                        var baseItem = option.GetComponent<ItemPrefabBaseClass>();

                        baseItem.InstantiateScriptableObject(item);

                        baseItem.AssignToggleGroup(toggleGroup);

                        if (i == 0)
                            baseItem.GetToggle().isOn = true;

                        itemPrefabs.Add(baseItem);
                    }

                    // Started once per category after its entries are added, through MEC's Timing.
                    Timing.RunCoroutine(SetContentToLeft(contentTransform));
                    IEnumerator<float> SetContentToLeft(Transform contentTransform)
                    {
                        // Waits one frame so the rect reflects the children just instantiated
                        // before its width is read.
                        yield return Timing.WaitForOneFrame;
                        RectTransform rect = contentTransform.GetComponent<RectTransform>();
                        // Shifts the content right by half its own width and resets y to 0; for
                        // content 1200 units wide the anchored position becomes (600, 0).
                        rect.anchoredPosition = new Vector2(rect.rect.width / 2, 0);
                    }
                }
            }

            DoSetupPrefabs(panelLayoutPrefab, contentParent_PanelLayout, panelDetails, panelLayoutToggleGroup);           
            DoSetupPrefabs(panelMaterialPrefab, contentParent_PanelMat, panelTextures, panelMaterialToggleGroup);
            DoSetupPrefabs(ceilingMaterialPrefab, contentParent_Ceiling, ceilingTextures, ceilingMaterialToggleGroup);
            DoSetupPrefabs(handrailMaterialPrefab, contentParent_Handrail, handrailTextures, handrailMaterialToggleGroup);
            DoSetupPrefabs(flooringMaterialPrefab, contentParent_Flooring, flooringTextures, flooringMaterialToggleGroup);
            DoSetupPrefabs(buttonLayoutPrefab, contentParent_Buttons, buttonLayouts, buttonLayoutToggleGroup);
        }
        #endregion

        /// <summary>
        /// itemPrefabs is created here, not at declaration, so handlers reached earlier see null. A
        /// layout other than the two listed builds no entries, but the masters are still collected.
        /// </summary>
        void Start()
        {
            itemPrefabs = new List<ItemPrefabBaseClass>();

            switch (Main.layout)
            {
                case Layout.Mobile:
                    SetupPrefabsUI_Mobile();
                    break;
                case Layout.Desktop:
                    SetupPrefabsUI_Desktop();
                    break;
                default:
                    break;
            }

            SetUpMasterPrefabs();
        }

        /// <summary>
        /// Appends rather than replacing, so it relies on Start running once per component.
        /// </summary>
        private void SetUpMasterPrefabs()
        {
            itemMasters.Add(panelLayoutPrefab.GetComponent<ItemPrefabBaseClass>());

            itemMasters.Add(panelMaterialPrefab.GetComponent<ItemPrefabBaseClass>());

            itemMasters.Add(ceilingMaterialPrefab.GetComponent<ItemPrefabBaseClass>());

            itemMasters.Add(flooringMaterialPrefab.GetComponent<ItemPrefabBaseClass>());

            itemMasters.Add(handrailMaterialPrefab.GetComponent<ItemPrefabBaseClass>());

            itemMasters.Add(buttonLayoutPrefab.GetComponent<ItemPrefabBaseClass>());


        }

        /// <summary>
        /// Each subscription has a matching removal in OnDisable; onSetMenuFilter is both raised
        /// and handled by this class, so the filter a selection requests is applied to these same
        /// entries.
        /// </summary>
        private void OnEnable()
        {
            EventBridge.Cabinet.onAllItemsEvent += OnSelectItemTypeUI;
            EventBridge.Cabinet.onAllItemsEventByID += OnSelectItemTypeUIByID;
            EventBridge.UX.onSetMenuFilter += OnFilterItemsByObject;
            EventBridge.UX.onResetMenuByType += OnResetItemsOfType_Desktop;
            UIEventBridge.OnSetStartingUndoState += OnSetStartingUndoState;
        }

        private void OnDisable()
        {
            EventBridge.Cabinet.onAllItemsEvent -= OnSelectItemTypeUI;
            EventBridge.Cabinet.onAllItemsEventByID -= OnSelectItemTypeUIByID;
            EventBridge.UX.onSetMenuFilter -= OnFilterItemsByObject;
            EventBridge.UX.onResetMenuByType -= OnResetItemsOfType_Desktop;
            UIEventBridge.OnSetStartingUndoState -= OnSetStartingUndoState;
        }

        /// <summary>
        /// Activation uses exact runtime type, so other categories and subclasses of item's type
        /// are hidden. placedBackground ends as the last matching entry and supplies the
        /// ScriptableObject for the filter query; with no match it stays null and null is passed
        /// on.
        /// </summary>
        void OnSelectItemTypeUI(ItemPrefabBaseClass item, Option optionType)
        {
            ItemPrefabBaseClass placedBackground = null;

            GlobalWebData.currentMenuType = item.GetType();

            titleText.text = $"You're editing {item.GetMenuTitle()}.";

            for (int i = 0; i < itemPrefabs.Count; i++)
            {
                if (itemPrefabs[i].GetType() == item.GetType())
                {
                    itemPrefabs[i].gameObject.SetActive(true);                    
                    placedBackground = itemPrefabs[i];
                }
                else
                {
                    itemPrefabs[i].gameObject.SetActive(false);
                }
            }

            // The cabinet arrives through the ref parameter, so it must be fetched before
            // GetCurrentUIData is read on the next line.
            EventBridge.Scene.onFetchCabinet.Invoke(ref cabinetManager);

            UIEventBridge.OnGetUIData?.Invoke(cabinetManager.GetCurrentUIData());

            // Listeners of onGetMenuFilter fill soList and filterByAllowed through ref; with no
            // listener the list stays empty and OnFilterItemsByObject changes nothing.
            List<BaseClassUI_SO> soList = new List<BaseClassUI_SO>();
            bool filterByAllowed = false;

            // Call objects and set filter
            EventBridge.UX.onGetMenuFilter?.Invoke(ref soList, ref filterByAllowed, placedBackground?.GetBaseSO());             //False filter is not allowed, true is allowed
            EventBridge.UX.onSetMenuFilter?.Invoke(soList, filterByAllowed);
        }

        /// <summary>
        /// On mobile the ID must match the GetID of one master, since the title line uses the
        /// result without a null check; if several match, the last wins. It neither sets
        /// GlobalWebData.currentMenuType nor fetches the cabinet. On desktop the ID is only
        /// forwarded to onShowHideDetailPage, which DesignMenuManagerUI maps to a header toggle.
        /// </summary>
        void OnSelectItemTypeUIByID(string id)
        {
            if (Main.layout == Layout.Mobile)
            {
                ItemPrefabBaseClass itemMaster = null;

                foreach (var item in itemMasters)
                {
                    if (id == item.GetID())
                    {
                        itemMaster = item;
                    }
                }

                titleText.text = $"You're editing {itemMaster.GetMenuTitle()}.";

                for (int i = 0; i < itemPrefabs.Count; i++)
                {
                    // The master is a prefab-asset component, and the comparison matches because
                    // the instances carry the same component type.
                    itemPrefabs[i].gameObject.SetActive(itemPrefabs[i].GetType() == itemMaster.GetType());
                }

                // Call objects and set filter
                List<BaseClassUI_SO> soList = new List<BaseClassUI_SO>();
                bool filterByAllowed = false;

                EventBridge.UX.onGetMenuFilter?.Invoke(ref soList, ref filterByAllowed, itemMaster.GetBaseSO());             //False filter is not allowed, true is allowed

                EventBridge.UX.onSetMenuFilter?.Invoke(soList, filterByAllowed);

                
            }
            else if (Main.layout == Layout.Desktop)
            {
                EventBridge.DesktopLayout.onShowHideDetailPage?.Invoke(id);
            } 
        }

        /// <summary>
        /// Only entries whose ScriptableObject has the runtime type of soList[0] are touched; an
        /// empty list does nothing. An entry ends in the state its matching ScriptableObject sets,
        /// or the opposite with no match. Example with soList [A, B] and filterByAllowed true: an
        /// entry holding B is hidden at A, shown at B and the loop stops, so it ends visible; one
        /// holding C ends hidden. With false, B ends hidden and C visible.
        /// </summary>
        void OnFilterItemsByObject(List<BaseClassUI_SO> soList, bool filterByAllowed)
        {
            foreach (var itemPrefab in itemPrefabs)
            {
                if (soList.Count <= 0)
                    continue;
                else if (itemPrefab.GetBaseSO().GetType() != soList[0].GetType())
                    continue;

                foreach (var so in soList)
                {
                    if (itemPrefab.GetBaseSO() == so)
                    {
                        if (filterByAllowed)
                        {
                            itemPrefab.gameObject.SetActive(true);
                            break;
                        }
                        else
                        {
                            itemPrefab.gameObject.SetActive(false);
                            break;
                        }
                    }
                    else
                    {
                        if (!filterByAllowed)
                        {
                            itemPrefab.gameObject.SetActive(true);
                        }
                        else
                        {
                            itemPrefab.gameObject.SetActive(false);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Desktop only: shows again every entry whose ScriptableObject has exactly type T, undoing
        /// filter hiding; it never hides anything, so other types keep their state.
        /// </summary>
        void OnResetItemsOfType_Desktop(Type T)
        {
            if (Main.layout == Layout.Desktop)
            {
                foreach (var itemPrefab in itemPrefabs)
                {
                    if (itemPrefab.GetBaseSO().GetType() == T)
                        itemPrefab.gameObject.SetActive(true);
                }
            }
        }


        /// <summary>
        /// Replays the current selection by calling TriggerIsOnEvent on every entry whose toggle is
        /// on. Returns early when Start has not built the list yet or built nothing.
        /// </summary>
        void OnSetStartingUndoState()
        {
            if (itemPrefabs == null)
                return;

            if (itemPrefabs.Count <= 0)
                return;

            foreach (var item in itemPrefabs)
            {
                if (item.GetToggle().isOn)
                {
                    item.TriggerIsOnEvent();
                }
            }
        }
    }
}
