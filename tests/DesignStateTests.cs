/*
 * Drives the design screens end to end: each test starts a fresh player, gives it command strings
 * (click, type, set, wait, show) and checks the text that show prints, along with the portal
 * Store, the UndoRedo history and the harness's Errors list. Design gives a logged-in user an
 * empty Store and a started customization; Save, Open, Steps and OpenMyDesigns wrap the header
 * menu, the name page, the footer buttons and the My Designs list. Save expects the Store to be
 * empty beforehand, since it waits for exactly one file. A later StartPlayer without Design keeps
 * the Store's files, which is how the tests reopen a design in a new program.
 */
using Quamelio;
using UnityEngine;
using UnityEngine.UI;
using Velvavan.Example;
using Velvavan.Portal;
using Xunit;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    // The design's state from the start: undo and redo, save with screenshots, submit, edit a saved design, start over, quit and resume.
    public class DesignStateTests
    {
        /// <summary>
        /// Path prefixes of the pages that commands address. Row is a saved-design row in the My
        /// Designs list; the tests that use it have a single saved design.
        /// </summary>
        const string Menu = "DesignMenuManagerUI/", Setup = Menu + "InitialCabSetupUI/", Panels = Menu + "PanelDetailsUI/", Rails = Menu + "HandrailDetailsUI/",
            Header = Menu + "HeaderMenuUI/", Footer = Menu + "DesignFooterMenuUI/", Ceiling = Menu + "CeilingDetailsUI/", Name = Menu + "NameSaveFileUI/", Submit = Menu + "SubmitSaveFileUI/",
            Row = "MenuManagerUI/HomeHubUI/Pages/PdfUI/desktopContentObject/SaveFilePrefab(Clone)/";

        // Runs commands as a user gives them: the cabinet's UI state is stored a frame after each change.
        static string Go(params string[] commands) => Run(commands.SelectMany(c => new[] { c, "wait 0.2" }).ToArray());

        /// <summary>
        /// The path is quoted because item labels contain spaces.
        /// </summary>
        static string Item(string list, string label) => $"click \"{Panels}{list}/Content/{label}\"";

        /// <summary>
        /// Opens the panel materials list and picks Oak Laminate; it is a single undoable change
        /// that the tests reuse.
        /// </summary>
        static readonly string[] Oak = { $"click {Panels}PanelMaterialsButton", Item("PanelMaterials", "Panel_Material Oak Laminate") };

        // A button of the header's pop-up menu; returns what `show` prints then.
        static string Open(string button) => Go($"click {Header}openMenuToggle", "wait 0.2", $"click {Header}menuTransform/{button}Button", "show");

        /// <summary>
        /// Finds a page under the design menu by name and returns one of its components.
        /// </summary>
        static T Page<T>(string name) where T : Component => Player.Find(Menu + name).GetComponent<T>();

        // A fresh program and an empty portal, logged in (the elevated account unless a guest), the cab set up and customizing started.
        static string Design(bool guest = false, params string[] setup)
        {
            StartPlayer();
            // Every stored file is deleted first, so counts such as Save's wait for exactly one
            // file start from zero.
            foreach (var f in Store.Files) Store.DeleteFile(f.Id);
            if (guest) LogIn("guest", "guest");
            else LogIn(AdminEmail, AdminPassword);
            // Waits for the home hub and for the spinner to clear, so the next click is not lost
            // while login is still finishing.
            WaitFor(() => Find<HomeHubUI>().IsVisible() && !Find<SpinnerUI>().IsVisible(), what: "the home hub");
            Go("click MenuManagerUI/HomeHubUI/Pages/HomeUI/startCustomizingButton_Desktop");
            WaitFor(() => Find<InitialCabSetupUI>().IsVisible(), what: "the cab setup");
            // Setup commands act on the cab setup page before customizing starts.
            Go(setup);
            return Go($"click {Setup}startCustomizingButton", "wait 0.5", "show");
        }

        // Finished, then Save on the name page: waits for the upload and the reloaded saves; returns the stored file.
        static PortalFile Save(string name = null)
        {
            // Finished opens the name page, where the file name and the save button are.
            Open("finished");
            if (name != null) Go($"type {Name}fileNameInput \"{name}\"");
            Go($"click {Name}saveFileButton");
            // Done means one stored file, the name page closed and the spinner hidden.
            WaitFor(() => Store.Files.Count == 1 && !Page<NameSaveFileUI>("NameSaveFileUI").IsVisible() && !Find<SpinnerUI>().IsVisible(), what: "the save");
            return Store.Files[0];
        }

        /// <summary>
        /// Reads whether the footer's undo and redo buttons are interactable, which shows where the
        /// history index stands.
        /// </summary>
        static (bool undo, bool redo) Steps() => (Player.Find(Footer + "undoButton").GetComponent<Button>().interactable,
            Player.Find(Footer + "redoButton").GetComponent<Button>().interactable);

        static void OpenMyDesigns()
        {
            Run("click FooterMenuUI/myPdfToggle_Desktop");
            // Waits until the list holds as many rows as the Store holds files, so the rows can be
            // clicked.
            WaitFor(() => Find<PdfUI>().GetSavesList().Count == Store.Files.Count && !Find<SpinnerUI>().IsVisible(), what: "My Designs");
        }

        [Fact]
        public void UndoAndRedoRestoreTheCabinetTheTogglesAndTheQuoteAndAChangeDropsTheRedoSteps()
        {
            Design();
            // Neither button is enabled at the start, because the history holds only the starting
            // step.
            Assert.Equal((false, false), Steps()); // the starting step
            Go(Oak.Concat(new[] { $"click {Panels}PanelLayoutsButton", Item("PanelLayouts", "Panel_Layout Grid"),
                $"click {Menu}Tabs/handrailToggle", $"set {Rails}railShapeDropdown 1" }).ToArray());
            Assert.Equal((true, false), Steps());
            var shown = Go($"click {Footer}undoButton", "show");
            // The first undo puts the rail shape back to Round on both the dropdown and the model,
            // and the quote follows.
            Assert.Contains("railShapeDropdown = 0 (Round)", shown);
            Assert.Contains("Handrails/shape_round =", shown);
            Assert.Contains("panelLayout=Grid", shown);
            Assert.Contains("handrailShape=Round", shown);
            Assert.Equal((true, true), Steps());

            shown = Go($"click {Footer}undoButton", $"click {Menu}Tabs/panelToggle", "show");
            Assert.Contains("Layouts/layout_classic/Back = Oak Laminate", shown);
            Assert.Contains("Panel_Layout Classic = on", shown);
            Assert.Contains("panelLayout=Classic", shown);
            Assert.Equal((true, true), Steps());
            shown = Go($"click {Footer}undoButton", "show"); // the first change
            Assert.Contains("Layouts/layout_classic/Back = Satin Stainless", shown);
            // Three undos reach the starting step, so undo is disabled while redo stays enabled.
            Assert.Equal((false, true), Steps()); // a new customization's history starts at its starting step
            // Undoing and redoing move the index only, so the count stays at four.
            Assert.Equal(4, UndoRedo.elevatorStates.Count); // restoring records no step

            Assert.Contains("Layouts/layout_classic/Back = Oak Laminate", Go($"click {Footer}redoButton", "show"));
            Assert.Contains("Layouts/layout_grid/Back1 = Oak Laminate", Go($"click {Footer}redoButton", "show"));
            Go($"click {Panels}ButtonLayoutsButton", Item("ButtonLayouts", "Button_Layout Double Column"));
            // The new change after two redos drops the remaining rail-shape step, so redo is
            // disabled again.
            Assert.Equal((true, false), Steps());
            // The four steps are the start, oak, grid and the new button layout; only the last has
            // Double Column.
            Assert.Equal(new[] { "Single Column", "Single Column", "Single Column", "Double Column" }, UndoRedo.elevatorStates.Select(s => s.GetQuoteData().buttonLayout));
            Assert.Equal("Grid", UndoRedo.elevatorStates[3].GetQuoteData().panelLayout); // the square rail's step is gone
            Assert.Empty(Errors);
        }

        [Fact]
        public void SaveUploadsTheDesignWithItsQuoteAndImagesAndItShowsInMyDesignsAndOnHome()
        {
            Design();
            Go(Oak.Concat(new[] { $"click {Panels}PanelLayoutsButton", Item("PanelLayouts", "Panel_Layout Grid") }).ToArray());
            var file = Save(); // under the name the page offers: "<first name>'s Quote"
            // The default name the page offers, no completion flag and eight images, one per
            // screenshot.
            Assert.Equal(("Avery's Quote", false, 8), (file.Name, file.Completed, file.Images.Count));
            Assert.Equal("Grid", JsonUtility.FromJson<QuoteData>(file.QuoteData).panelLayout);
            var data = JsonUtility.FromJson<ElevatorStateData>(file.Data);
            // The single oak choice applies to all six panel slots.
            Assert.Equal(Enumerable.Repeat("panel_oak", 6), data.matIDList);
            Assert.Equal((1, 2), (data.uiData.layout, data.uiData.panelMat)); // the materials' list was closed, its choice still counts

            // Quitting goes to the home hub, whose recent-design row shows the saved name and its
            // icon.
            Open("quit");
            var shown = Run("show");
            Assert.Contains("SaveFilePrefab_Alt(Clone)/filenameText = \"Avery's Quote\"", shown);
            Assert.Contains("SaveFilePrefab_Alt(Clone)/icon = 800x512", shown);
            OpenMyDesigns();
            Assert.Contains(Row + "filenameText = \"Avery's Quote\"", Run("show"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void SubmitFromTheDesignSavesItCompletedAndRemembersTheBuildingUnlessTurnedOff()
        {
            Design();
            Open("finished");
            // The remember toggle is on when the submit page first opens.
            Assert.Contains(Submit + "m_RememberForFutureDesigns = on", Go($"click {Name}submitFileButton", "show"));
            Go($"type {Submit}m_BusinessNameInput \"Harbour Point\"", $"type {Submit}m_BusinessAddressInput \"1 Bay St\"",
                $"type {Submit}m_BusinessOwnerInput \"K. Ng\"", $"type {Submit}m_NumberOfElevatorsInput 3", $"click {Submit}m_SubmitFileButton");
            WaitFor(() => Store.Files.Count == 1 && Page<SuccessfulSubmissionUI>("SuccessfulSubmissionUI").IsVisible() && !Find<SpinnerUI>().IsVisible(),
                what: "the submission");
            Assert.True(Store.Files[0].Completed);
            var quote = JsonUtility.FromJson<QuoteData>(Store.Files[0].QuoteData);
            // The number of elevators is stored as the string that was typed.
            Assert.Equal(("Harbour Point", "1 Bay St", "K. Ng", "3"), (quote.buildingName, quote.buildingAddress, quote.buildingOwner, quote.numberOfElevators));
            Assert.False(Page<SubmitSaveFileUI>("SubmitSaveFileUI").IsVisible());

            Go($"click {Menu}SuccessfulSubmissionUI/m_BackButton");
            Open("finished");
            // The second submission starts with the building name remembered from the first.
            Assert.Contains(Submit + "m_BusinessNameInput = \"Harbour Point\"", Go($"click {Name}submitFileButton", "show"));
            Go($"set {Submit}m_RememberForFutureDesigns off", $"click {Submit}m_SubmitFileButton");
            WaitFor(() => Store.Files.Count == 2 && Store.Files.All(f => f.Completed), what: "the second submission");
            // Turning the toggle off before submitting clears the remembered building name from
            // PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("BuildingName"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void EditingASavedDesignShowsItsCabinetMaterialsOptionsAndSelections()
        {
            Design(false, $"set {Setup}capacityDropDown 1", $"click {Setup}Height/tallToggle", $"click {Setup}Entrance/passThroughToggle",
                $"click {Setup}openOptionalDropdown", $"click {Setup}optionsHolder/cladDoorToggle");
            Go(Oak.Concat(new[] { $"click {Panels}PanelLayoutsButton", Item("PanelLayouts", "Panel_Layout Grid"),
                $"click {Menu}Tabs/handrailToggle", $"set {Rails}railShapeDropdown 1" }).ToArray());
            Save("Tower A");

            // The Store keeps the saved file across StartPlayer because Design is not called
            // again.
            StartPlayer(); // a new program: the design is on the portal only
            LogInAdmin();
            WaitFor(() => Find<PdfUI>().GetSavesList().Count == 1 && !Find<SpinnerUI>().IsVisible(), what: "the designs");
            OpenMyDesigns();
            var shown = Go($"click {Row}editButton", "wait 0.5", "show");
            // Editing hides the main menu and opens the design with the saved cabinet.
            Assert.False(Find<MenuManagerUI>().IsVisible());
            Assert.Contains("cabinet  SelectionManager/Cab3500T", shown);
            foreach (var part in new[] { "Doors/door_rear =", "Layouts/layout_grid/Back1 = Oak Laminate", "Handrails/shape_square =" })
                Assert.Contains(part, shown);
            // Pass-through shows the rear door and no back wall.
            Assert.DoesNotContain("Walls/wall_back", shown);
            Assert.Contains("quote    cabinetSize=Cab3500T, panelLayout=Grid, passThrough=Yes", shown);
            Assert.Contains("handrailShape=Square", shown);
            Assert.Contains("Panel_Material Oak Laminate = on", Go($"click {Panels}PanelMaterialsButton", "show"));
            Open("editCabDetails");
            shown = Go($"click {Setup}openOptionalDropdown", "show");
            // The setup widgets come back as saved, including the optional clad door.
            foreach (var widget in new[] { "capacityDropDown = 1 (3500#)", "Entrance/passThroughToggle = on", "budgetSlider = 1", "optionsHolder/cladDoorToggle = on" })
                Assert.Contains(Setup + widget, shown);
            Assert.Empty(Errors);
        }

        [Fact]
        public void StartOverQuitResumeAndEditCabDetails()
        {
            Design();
            Go(Oak);
            Assert.Contains(Menu + "StartOverUI", Open("startOver"));
            // Resume closes the start-over page and keeps the current design.
            var shown = Go($"click {Menu}StartOverUI/resumeButton", "show");
            Assert.DoesNotContain("StartOverUI", shown);
            Assert.Contains("layout_classic/Back = Oak Laminate", shown);

            Open("startOver");
            Go($"click {Menu}StartOverUI/startOverButton");
            // Starting over goes back to cab setup for a new customization.
            WaitFor(() => Find<InitialCabSetupUI>()?.IsVisible() == true, what: "a new customization");
            Assert.Contains("layout_classic/Back = Satin Stainless", Go($"click {Setup}startCustomizingButton", "wait 0.5", "show"));
            Go(Oak); // the new customization's first change is undone and redone
            Assert.Contains("layout_classic/Back = Satin Stainless", Go($"click {Footer}undoButton", "show"));
            // The new customization's history begins at its own starting step, so one undo
            // disables undo.
            Assert.Equal((false, true), Steps());
            Assert.Contains("layout_classic/Back = Oak Laminate", Go($"click {Footer}redoButton", "show"));

            // Quitting shows the resume button on the home hub and stays logged in.
            Assert.Contains("MenuManagerUI/HomeHubUI/Resume_Desktop/resumeButton_Desktop", Open("quit"));
            Assert.True(Find<HomeHubUI>().IsVisible());
            Assert.False(Find<LoginUI>().IsVisible());
            shown = Go("click MenuManagerUI/HomeHubUI/Resume_Desktop/resumeButton_Desktop", "show");
            Assert.True(Find<DesignMenuManagerUI>().IsVisible());
            Assert.False(Find<MenuManagerUI>().IsVisible());
            Assert.Contains("layout_classic/Back = Oak Laminate", shown);

            // For a design already in progress, the setup page's button reads "Save changes".
            Assert.Contains(Setup + "buttonLabel = \"Save changes\"", Open("editCabDetails"));
            shown = Go($"set {Setup}capacityDropDown 1", $"click {Setup}Entrance/passThroughToggle", $"click {Setup}startCustomizingButton", "wait 0.5", "show");
            // Changing capacity and pass-through switches the cabinet, while the quote keeps its
            // panel layout.
            Assert.Contains("cabinet  SelectionManager/Cab3500R", shown);
            Assert.Contains("Doors/door_rear =", shown);
            Assert.Contains("cabinetSize=Cab3500R, panelLayout=Classic, passThrough=Yes", shown);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AGuestsSaveIsRefusedWithoutAnUpload()
        {
            Design(guest: true);
            Open("finished");
            Go($"click {Name}saveFileButton", "wait 0.5");
            // The save fails with this error, nothing is uploaded, the name page stays open and
            // the spinner is hidden.
            Assert.EndsWith("Guests can't create quotes.", Assert.Single(Errors));
            Assert.Empty(Store.Files);
            Assert.True(Page<NameSaveFileUI>("NameSaveFileUI").IsVisible());
            Assert.False(Find<SpinnerUI>().IsVisible());
        }

        // Undo stops at the oldest step and redo at the newest; each step restores that state's quote; dropping from an index drops the rest.
        [Fact]
        public void UndoAndRedoStayWithinTheHistory()
        {
            StartPlayer(); // no cabinet is shown: the steps restore the quote and the widgets only
            // Resets the quote so that a step which restores nothing leaves the layout empty.
            GlobalWebData.quoteData = default;
            // Three steps with layouts A, B and C; the index starts at the newest step, 2.
            foreach (var layout in new[] { "A", "B", "C" })
            {
                var state = new ElevatorStateData();
                state.SetQuoteData(new QuoteData { panelLayout = layout });
                UndoRedo.AddElevatorState(state);
            }
            var buttons = new List<(bool, bool)>();
            bool undo = false;
            // The undo handler keeps the latest undo flag and the redo handler records it together
            // with the redo flag, so each entry pairs both flags; this relies on undo being set
            // before redo.
            EventBridge.UX.SetUndoButtonState onUndo = on => undo = on;
            EventBridge.UX.SetRedoButtonState onRedo = on => buttons.Add((undo, on));
            EventBridge.UX.onSetUndoButtonState += onUndo;
            EventBridge.UX.onSetRedoButtonState += onRedo;
            var layouts = new List<string>();
            try
            {
                // Trace: R at the newest step restores nothing ("2" with an empty layout); U, U
                // reach 1B and 0A; the two further U calls stay at 0A; R, R return to 1B and 2C.
                foreach (var step in "RUUUURR")
                {
                    if (step == 'U') UndoRedo.DoUndo(); else UndoRedo.DoRedo();
                    layouts.Add($"{UndoRedo.undoIndex}{GlobalWebData.quoteData.panelLayout}");
                }
            }
            finally { EventBridge.UX.onSetUndoButtonState -= onUndo; EventBridge.UX.onSetRedoButtonState -= onRedo; }
            Assert.Equal(new[] { "2", "1B", "0A", "0A", "0A", "1B", "2C" }, layouts);
            // Both buttons are updated on every call, including the calls that cannot move, so
            // there are seven entries.
            Assert.Equal(new[] { (true, false), (true, true), (false, true), (false, true), (false, true), (true, true), (true, false) }, buttons);
            // Removes step 1 and everything after it, leaving only A.
            UndoRedo.RemoveElevatorState(1);
            Assert.Single(UndoRedo.elevatorStates);
            // An index of -1 removes every step.
            UndoRedo.RemoveElevatorState(-1); // a new customization's undo index
            Assert.Empty(UndoRedo.elevatorStates);
        }

        // The saved JSON comes back from the portal's list through MiniJSON and JsonUtility (as SaveFilePrefab reads it) as it was written.
        [Fact]
        public void ASavedDesignReadsBackFromThePortalAsItWasWritten()
        {
            Design(false, $"click {Setup}Entrance/passThroughToggle", $"set {Setup}budgetSlider 0");
            Go(Oak);
            Go($"click {Menu}Tabs/ceilingToggle", $"click {Ceiling}CeilingMaterialsButton", $"click \"{Ceiling}CeilingMaterials/Content/Ceiling_Material Mirror\"");
            var file = Save("Round Trip");
            Open("quit");
            OpenMyDesigns();
            // Reads the row's private m_Data, the state as the row parsed it from the portal's
            // list.
            var read = Composer.Get<ElevatorStateData>(Find<PdfUI>().GetSavesList().Single(), "m_Data");
            // The stored data is pretty-printed JsonUtility, so it matches the re-serialised copy
            // exactly.
            Assert.Equal(file.Data, JsonUtility.ToJson(read, true));
            // The default cabinet becomes Cab2500R with pass-through; a budget slider of 0 reads
            // back as Low.
            Assert.Equal((CabSize.Cab2500R, true, "Round Trip", 2), (read.GetCabSize(), read.isPassThrough, read.fileName, read.uiData.panelMat));
            Assert.Equal(("Yes", Budget.Low), (read.GetQuoteData().passThrough, read.GetQuoteData().budget));
            Assert.Contains(read.GetObjectStates(), s => s.path == "Doors/door_rear" && s.isActive);

            // A new program designs another cabinet with a ceiling type the low budget doesn't offer, then opens the design:
            // a change undone keeps its ceiling, and its details saved unchanged keep its cabinet.
            StartPlayer();
            LogInAdmin();
            Go("click MenuManagerUI/HomeHubUI/Pages/HomeUI/startCustomizingButton_Desktop", $"set {Setup}capacityDropDown 1", $"click {Setup}startCustomizingButton",
                "wait 0.5", $"click {Menu}Tabs/ceilingToggle", $"set {Ceiling}ceilingTypeDropdown 2");
            Open("quit");
            OpenMyDesigns();
            // Opening the saved design after the other one keeps its own mirror ceiling, and
            // undoing the lighting change leaves that ceiling in place.
            Assert.Contains("Ceilings/ceiling_flat = Mirror", Go($"click {Row}editButton", "wait 0.5", $"set {Ceiling}lightingDropdown 2", $"click {Footer}undoButton", "show"));
            Open("editCabDetails");
            // Saving the details unchanged keeps the saved cabinet, not the one the other design
            // used.
            Assert.Contains("cabinetSize=Cab2500R, panelLayout=Classic, passThrough=Yes", Go($"click {Setup}startCustomizingButton", "wait 0.5", "show"));
            Assert.Empty(Errors);
        }

        // The cover goes up as PNG, the seven others as JPG, each of the size its screenshot asset gives.
        [Fact]
        public void TheEightImagesAreStoredAsPngAndJpgOfTheScreenshotSizes()
        {
            Design();
            var file = Save();
            var shots = Composer.Get<List<ScreenShotPropertiesSO>>(Find<ScreenShotManager>(), "screenShotProperties");
            Assert.Equal(8, shots.Count);
            for (int i = 0; i < 8; i++)
            {
                // ImageFields gives the order of the images, which matches the order of the
                // screenshot assets.
                var image = file.Images[PortalStore.ImageFields[i]];
                var texture = new Texture2D(1, 1);
                // LoadImage decodes the bytes and resizes the texture to the image's own size,
                // which is then compared with the asset.
                Assert.True(texture.LoadImage(image.Bytes));
                Assert.Equal((shots[i].screenshotWidth, shots[i].screenshotHeight), (texture.width, texture.height));
                // The first bytes are the standard PNG signature for the cover and the JPEG start
                // marker for the others.
                Assert.Equal(i == 0 ? new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' } : new byte[] { 0xFF, 0xD8, 0xFF }, image.Bytes.Take(i == 0 ? 4 : 3));
                Assert.Equal(i == 0 ? "image/png" : "image/jpg", image.ContentType);
            }
        }
    }
}
