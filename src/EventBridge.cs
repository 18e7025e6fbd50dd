/*
 * Routes messages between components through static delegate fields grouped by area (cabinet,
 * desktop layout, menu, scene, server, UX), so a sender and its listeners need only share this
 * class, not references to each other. Listeners attach with += and detach with -=, and invoking a
 * field runs every attached handler in the order it was added. These are plain public fields
 * rather than events, so any code can also invoke them or overwrite a whole field with =, which
 * drops every other subscriber. Invoking a field with nothing attached throws
 * NullReferenceException, so senders need a null check or ?.Invoke. Delegates with ref parameters
 * act as queries: the caller passes its own variables and handlers write into them.
 */
namespace Quamelio
{
    #region Cabinet

    public static class EventBridge
    {
        public static class Cabinet
        {
            //SO (Scriptable Objects) -- These are any items that are selected via a UI method to change any prefab.
            public delegate void BaseSOItemEvent(BaseClassUI_SO baseClassUI_SO, bool isUndoAction = false);
            public static BaseSOItemEvent onBaseSOItemEvent;

            /// <summary>
            /// Unlike BaseSOItemEvent, this carries an explicit isOn flag with the item, so the
            /// same item can be sent with either state.
            /// </summary>
            public delegate void SetBaseSOBasedOnBool(BaseClassUI_SO baseClassUI_SO, bool isOn, bool isUndoAction = false);
            public static SetBaseSOBasedOnBool onSetBaseSOBasedOnBool;

            /// <summary>
            /// Option is the enum in Types.cs whose first value is NA (0), so a default Option
            /// argument arrives as NA.
            /// </summary>
            public delegate void AllItemsListUIEvent(ItemPrefabBaseClass item, Option optionType);
            public static AllItemsListUIEvent onAllItemsEvent;

            /// <summary>
            /// Identifies the item only by its string id, for senders that have no
            /// ItemPrefabBaseClass reference.
            /// </summary>
            public delegate void AllItemsListUIEventByID(string id);
            public static AllItemsListUIEventByID onAllItemsEventByID;

            public delegate void ChangeCabinetDetails();
            public static ChangeCabinetDetails onChangeCabinetDetails;

            public delegate void SetKicksChoices(KickChoices kickChoices);
            public static SetKicksChoices onSetKicksChoice;

            public delegate void CabMoveable(bool moveable);
            public static CabMoveable onCabMoveable;

            public delegate void IsCabActiveInScene(bool isOn);
            public static IsCabActiveInScene onIsCabActive;

            public delegate void SetOptionalTrimState(bool isOn);
            public static SetOptionalTrimState onSetOptionalTrimState;

            public delegate void SetBaseCeilingMaterial(bool isValence);
            public static SetBaseCeilingMaterial onSetBaseCeilingMaterial;
        }

        #endregion

        #region DesktopLayout

        public static class DesktopLayout
        {

            public delegate void ShowHideDetailPage(string id);
            public static ShowHideDetailPage onShowHideDetailPage;
        }

        #endregion

        #region Menu

        public static class Menu
        {
            public delegate void ShowSpinner(bool show);
            public static ShowSpinner onShowSpinner;

            /// <summary>
            /// The menu is identified by its System.Type, so callers pass typeof of the menu class.
            /// </summary>
            public delegate void ShowHideMenu(System.Type type, bool show);
            public static ShowHideMenu onShowHideMenu;

            public delegate void QuitToMenu();
            public static QuitToMenu onQuitToMenu;

            /// <summary>
            /// PopUpEnum values are NA, MainFooter and EditingFooter.
            /// </summary>
            public delegate void ClosePopUpMenu(PopUpEnum thisMenu);
            public static ClosePopUpMenu onClosePopUpMenu;

            public delegate void HideShownMenu();
            public static HideShownMenu onHideShownMenu;

            public delegate void HideShowFooterMenu(bool show);
            public static HideShowFooterMenu onHideShowFooterMenu;

        }

        #endregion

        #region Scene

        public static class Scene
        {
            public delegate void StartNewCustomization();
            public static StartNewCustomization onStartNewCustomization;

            /// <summary>
            /// doorMode and useDefaults both default to false when the invoker omits them.
            /// </summary>
            public delegate void StartingConfig(CabinetManager cabinetManager, bool doorMode = false, bool useDefaults = false);
            public static StartingConfig onStartingConfig;

            public delegate void DesignSceneStartup();
            public static DesignSceneStartup onDesignSceneStart;

            /// <summary>
            /// Both arguments are ref, so handlers assign the caller's variables directly; with
            /// several handlers the last write wins, and with none writing, the caller's values
            /// stay as passed in.
            /// </summary>
            public delegate void FetchCamera(ref CameraReference cameraController, ref UnityEngine.Camera mainCamera);
            public static FetchCamera onFetchCamera;

            /// <summary>
            /// Same ref pattern as FetchCamera: a handler assigns the caller's CabinetManager
            /// variable.
            /// </summary>
            public delegate void FetchCabinet(ref CabinetManager cabinetManager);
            public static FetchCabinet onFetchCabinet;
        }

        #endregion

        #region Server

        public static class Server
        {
            public delegate void GetNotificationsInternal(System.Collections.Generic.List<Notification> notifications);
            public static GetNotificationsInternal onPostNotifications;

            public delegate void GetUsersList(System.Collections.Generic.List<UserProfile> users);
            public static GetUsersList onSetUsersList;


            /// <summary>
            /// The textures list is a reference type, so handlers see the same list object the
            /// caller holds.
            /// </summary>
            public delegate void SaveSaveData(string filename, string timeStamp, System.Collections.Generic.List<UnityEngine.Texture2D> textures, bool submitted);
            public static SaveSaveData onSaveSaveData;

            public delegate void LoadSaveData(ElevatorStateData data);
            public static LoadSaveData onLoadSaveData;

            public delegate void SuccessfulSubmission();
            public static SuccessfulSubmission onSuccessfulSubmission;

            public delegate void ReLoadSaves();
            public static ReLoadSaves onReloadSaves;

            public delegate void ScreenShotActions(UnityEngine.Material material);
            public static ScreenShotActions onScreenShot;

            /// <summary>
            /// Because the list is passed by ref, a handler may fill the caller's list or replace
            /// it with a new one, and the caller then sees the replacement.
            /// </summary>
            public delegate void TakeScreenShots(ref System.Collections.Generic.List<UnityEngine.Texture2D> textures);
            public static TakeScreenShots onTakeScreenShots;


            public delegate void SetBudget(Budget budget);
            public static SetBudget onSetBudget;

            public delegate void PrefabToSubmit(SaveFilePrefab saveFile);
            public static PrefabToSubmit onPrefabToSubmit;
        }

        #endregion

        #region UX

        public static class UX
        {
            /// <summary>
            /// duration defaults to 0.25 and onTweenDone to null, so callers with no DOTween
            /// follow-up can pass only power.
            /// </summary>
            public delegate void SetBackgroundEffectUI(float power, float duration = 0.25f, DG.Tweening.TweenCallback onTweenDone = null);
            public static SetBackgroundEffectUI onSetBackgroundEffect;

            public delegate void SetScrollViewFocus(UnityEngine.UI.Selectable selectable, Scroller scroller);
            public static SetScrollViewFocus onSetScrollViewFocus;

            public delegate void SetUndoButtonState(bool undoActive);
            public static SetUndoButtonState onSetUndoButtonState;

            public delegate void SetRedoButtonState(bool redoActive);
            public static SetRedoButtonState onSetRedoButtonState;


            /// <summary>
            /// Handlers hand back the outline settings by assigning the caller's ref variable.
            /// </summary>
            public delegate void GetOutlineSetup(ref PanelSelectPropertiesSO panelPropertiesSO);
            public static GetOutlineSetup onGetOutlineSetup;

            public delegate void FlashOutlines();
            public static FlashOutlines onFlashOutlines;

            public delegate void AnimateDoor(UnityEngine.Collider collider);
            public static AnimateDoor onAnimateDoor;

            public delegate void SetFloorLogoColor(FloorColor floorColor);
            public static SetFloorLogoColor onSetFloorLogoColor;


            /// <summary>
            /// soList and filterByAllowed are ref outputs for handlers to fill, while passedInSO is
            /// an ordinary input.
            /// </summary>
            public delegate void GetMenuFilter(ref System.Collections.Generic.List<BaseClassUI_SO> soList, ref bool filterByAllowed, BaseClassUI_SO passedInSO);
            public static GetMenuFilter onGetMenuFilter;

            /// <summary>
            /// Pushes the same pair by value that GetMenuFilter reads by ref.
            /// </summary>
            public delegate void SetMenuFilter(System.Collections.Generic.List<BaseClassUI_SO> soList, bool filterByAllowed);
            public static SetMenuFilter onSetMenuFilter;

            /// <summary>
            /// The menu is selected by System.Type, so callers pass typeof of the target menu.
            /// </summary>
            public delegate void ResetMenuByType(System.Type T);
            public static ResetMenuByType onResetMenuByType;

            public delegate void SetStartingCeilingDesktop();
            public static SetStartingCeilingDesktop onSetStartingCeilingDesktop;


            public delegate void ShowOptionalTrimToggle(bool show);
            public static ShowOptionalTrimToggle onShowOptionalTrimToggle;
        }

        #endregion
    }
}
