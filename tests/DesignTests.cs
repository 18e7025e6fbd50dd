/*
 * Tests the Design scene by driving the player with typed commands (click, set, type, tap, scroll,
 * drag, wait, show) and reading the text that `show` prints. `Design` logs in as the admin, opens
 * the cab setup, applies the given setup commands and starts customizing, so every scene test
 * begins from a fresh player with state reset by `StartPlayer`. Assertions match lines of the
 * `show` dump, such as object lines (`path = material [id] "label" outline ...`), `quote`,
 * `optional`, `camera`, `pop-up` and `dimmer`, and most tests end by checking that no error was
 * logged. The last two theories build or fetch single components and call their methods directly.
 */
using Quamelio;
using UnityEngine;
using Velvavan.Example;
using Xunit;
using static Velvavan.Tests.Harness;

namespace Velvavan.Tests
{
    // The Design scene's jobs from the start: cab setup, item menus, detail pages, panel selection, optional trim, camera, header.
    public class DesignTests
    {
        /// <summary>
        /// Hierarchy paths used as command targets; every page path nests under Menu, and Cab is
        /// the cabinet root, so object lines in the dump read as Cab plus the part path.
        /// </summary>
        const string Menu = "DesignMenuManagerUI/", Setup = Menu + "InitialCabSetupUI/", Panels = Menu + "PanelDetailsUI/",
            Rails = Menu + "HandrailDetailsUI/", Ceiling = Menu + "CeilingDetailsUI/", Floor = Menu + "FlooringDetailsUI/",
            Header = Menu + "HeaderMenuUI/", Cab = "SelectionManager/Cab2500R/";

        // Runs commands as a user gives them: a few frames pass after each.
        static string Go(params string[] commands) => Run(commands.SelectMany(c => new[] { c, "wait 0.05" }).ToArray());

        // Logs in, opens the cab setup from the home page, sets it up and starts customizing; returns what `show` prints then.
        static string Design(params string[] setup)
        {
            // Clears preferences, logged errors, the static quote, optional items and undo
            // history, so each test starts from the same design.
            StartPlayer();
            LogInAdmin();
            Go("click MenuManagerUI/HomeHubUI/Pages/HomeUI/startCustomizingButton_Desktop");
            // The setup commands below target this page, and Run fails on any command the player
            // refuses, so they must wait until the page is shown.
            WaitFor(() => Find<InitialCabSetupUI>().IsVisible(), what: "the cab setup");
            // With no setup commands the array is empty and nothing runs, leaving the page's
            // starting choices.
            Go(setup);
            // The half second lets the scene switch finish before `show`; the returned text holds
            // the output of all three commands, the dump included.
            return Go($"click {Setup}startCustomizingButton", "wait 0.5", "show");
        }

        /// <summary>
        /// Quotes the whole path because item labels contain spaces; Item(Panels, "PanelMaterials",
        /// "Panel_Material Oak Laminate") gives click
        /// "DesignMenuManagerUI/PanelDetailsUI/PanelMaterials/Content/Panel_Material Oak Laminate".
        /// </summary>
        static string Item(string page, string list, string label) => $"click \"{page}{list}/Content/{label}\"";

        [Fact]
        public void CabSetupEnablesTheChosenCabinetWithItsEntranceAndBudget()
        {
            // Slider value 0 is the Low budget (see the budget=Low check below); the pass-through
            // entrance and the clad door option are also chosen.
            var shown = Design($"set {Setup}budgetSlider 0", $"set {Setup}capacityDropDown 1", $"click {Setup}Height/tallToggle",
                $"click {Setup}Entrance/passThroughToggle", $"click {Setup}openOptionalDropdown", $"click {Setup}optionsHolder/cladDoorToggle");
            // With a Low budget the capacity choice lands on the Cab2500T cabinet instead of the
            // Cab2500R the other tests use.
            Assert.Contains("cabinet  SelectionManager/Cab2500T", shown); // a Low budget offers 2500# only
            // The first dropdown found under the setup page is left with exactly one option once
            // the budget is Low.
            Assert.Single(Find<InitialCabSetupUI>().GetComponentInChildren<TMPro.TMP_Dropdown>().options);
            // A pass-through entrance adds a rear door and rear buttons and drops the back wall
            // and the back rail position, which the next lines check.
            Assert.Contains("Cab2500T/Doors/door_rear", shown);
            Assert.Contains("Cab2500T/Buttons/RearButtons", shown);
            Assert.DoesNotContain("Cab2500T/Walls/wall_back", shown);
            Assert.DoesNotContain("pos_back", shown);
            Assert.Contains("quote    cabinetSize=Cab2500T, panelLayout=Classic, passThrough=Yes", shown);
            Assert.Contains("budget=Low", shown);
            // Only cladDoor was clicked; floor and supplyOnly read True without being touched.
            Assert.Contains("optional cladDoor=True, floor=True, supplyOnly=True", shown);
            Assert.Contains("Panel_Material Oak Laminate", shown);
            Assert.DoesNotContain("Brushed Bronze", shown); // excluded under a Low budget
            Assert.Empty(Errors);
        }

        [Fact]
        public void ItemMenusChangeTheCabinetAndTheQuote()
        {
            Design();
            // Opening the materials list shows material items only; layout items stay hidden until
            // their own button is pressed.
            var shown = Go($"click {Panels}PanelMaterialsButton", "show");
            Assert.Contains("You're editing panel materials.", shown);
            Assert.Contains("Panel_Material Brushed Bronze", shown);
            Assert.DoesNotContain("Panel_Layout", shown);
            // A material is chosen first and the layout after, so the new Grid layout must carry
            // the bronze onto its panels.
            shown = Go(Item(Panels, "PanelMaterials", "Panel_Material Brushed Bronze"), $"click {Panels}PanelLayoutsButton",
                Item(Panels, "PanelLayouts", "Panel_Layout Grid"), "show");
            // "outline on" shows that the newly chosen panel is flashed after the change.
            Assert.Contains(Cab + "Layouts/layout_grid/Right2 = Brushed Bronze [panel_bronze] \"6 - Brushed Bronze\" outline on", shown); // flashed
            Assert.DoesNotContain("layout_classic", shown);
            shown = Go($"click {Panels}ButtonLayoutsButton", Item(Panels, "ButtonLayouts", "Button_Layout Double Column"),
                $"click {Menu}Tabs/ceilingToggle", $"click {Ceiling}CeilingMaterialsButton", Item(Ceiling, "CeilingMaterials", "Ceiling_Material Mirror"),
                $"click {Menu}Tabs/handrailToggle", $"click {Rails}HandrailMaterialsButton", Item(Rails, "HandrailMaterials", "Handrail_Material Brass"),
                $"click {Menu}Tabs/flooringToggle", $"click {Floor}FlooringButton", Item(Floor, "Flooring", "Flooring_Material Vinyl"), "wait 0.5", "show");
            // Each part is prefixed with Cab; "= -" means the button object is on but has no
            // material.
            foreach (var part in new[] { "Buttons/buttons_double = -", "Ceilings/ceiling_flat = Mirror [ceiling_mirror]",
                "RailPositions/pos_side = Brass [rail_brass]", "Floor = Vinyl [floor_vinyl]" })
                Assert.Contains(Cab + part, shown);
            Assert.DoesNotContain("buttons_single", shown);
            Assert.Contains("panelLayout=Grid, passThrough=No, ceilingStyle=Flat, ceilingTexture=Mirror", shown);
            Assert.Contains("handrailTexture=Brass", shown);
            Assert.Contains("buttonLayout=Double Column, budget=All", shown);
            Assert.Empty(Errors);
        }

        [Fact]
        public void DetailPagesTurnTheCabinetsObjectsOnAndOffAndWriteTheQuote()
        {
            Design();
            // Rail shape 2 removes every Handrails object and forces the side toggle on and
            // non-interactable, which the next three lines check.
            var shown = Go($"click {Menu}Tabs/handrailToggle", $"set {Rails}railShapeDropdown 2", "show");
            Assert.DoesNotContain("Handrails/", shown);
            Assert.Contains("toggle   " + Rails + "railSideToggle = on", shown);
            Assert.False(Find<HandrailDetailsUI>().transform.Find("railSideToggle").GetComponent<UnityEngine.UI.Toggle>().interactable);
            // Changes made across three tabs in one run; each dropdown value picks one object in
            // its group, as the lists below show.
            shown = Go($"set {Rails}railShapeDropdown 1", $"set {Rails}railSideToggle off", $"set {Rails}bumperShapeDropdown 1",
                $"set {Rails}bumperSideToggle on", $"click {Menu}Tabs/ceilingToggle", $"set {Ceiling}lightingDropdown 2",
                $"click {Menu}Tabs/flooringToggle", $"set {Floor}baseboardsDropdown 1", $"set {Floor}ventsToggle on", "show");
            // The trailing " =" matches only dump lines for listed objects, not other text that
            // contains the part name.
            foreach (var part in new[] { "Handrails/shape_square", "Bumpers/bumper_flat", "RailPositions/pos_bumper_side", "Lighting/light_perimeter",
                "Kicks/kick_6", "Kicks/kick_vents" })
                Assert.Contains(Cab + part + " =", shown);
            // The objects that were replaced by the choices above must no longer be listed.
            foreach (var part in new[] { "shape_round", "pos_side", "light_spot", "kick_4" }) Assert.DoesNotContain(part + " =", shown);
            // Every detail page writes its settings into this single quote line in a fixed order.
            Assert.Contains("lightingStyle=Perimeter only, perimeterLighting=Yes, handrailTexture=Steel, handrailShape=Square, handrailSides=No, handrailBack=Yes, "
                + "handrailBend=Yes, bumperTexture=Steel, bumperShape=Flat, bumperSides=Yes, bumperBack=No, bumperBend=No, kickSize=6\" Kicks, kickVents=Yes", shown);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ATappedPanelAloneTakesAMaterialUntilClearDeselectsIt()
        {
            Design();
            // The 0.4 second wait lets the tap register as a selection before the material is
            // chosen.
            var shown = Go($"tap {Cab}Layouts/layout_classic/Left", "wait 0.4", $"click {Panels}PanelMaterialsButton",
                Item(Panels, "PanelMaterials", "Panel_Material Oak Laminate"), "show");
            // Only the tapped panel takes the material; its outline is on with the extra width
            // value.
            Assert.Contains("layout_classic/Left = Oak Laminate [panel_oak] \"2 - Oak Laminate\" outline on 6", shown); // widened
            Assert.Contains("layout_classic/Back = Satin Stainless [panel_stainless] \"1 - Satin Stainless\" outline off", shown);
            // Clear deselects the panel, so the next material goes to every panel of the layout.
            shown = Go($"click {Menu}DesignFooterMenuUI/clearButton", "wait 0.4", Item(Panels, "PanelMaterials", "Panel_Material Brushed Bronze"), "show");
            // panel[4..] cuts off the number, and panel[..4] keeps it for the label: "2 - Left"
            // gives layout_classic/Left = Brushed Bronze [panel_bronze] "2 - Brushed Bronze"
            // outline off.
            foreach (var panel in new[] { "1 - Back", "2 - Left", "3 - Right" })
                Assert.Contains($"layout_classic/{panel[4..]} = Brushed Bronze [panel_bronze] \"{panel[..4]}Brushed Bronze\" outline off", shown);
            Assert.Empty(Errors);
        }

        // A material chosen with panels selected goes to them only and is not the layout's: a new layout keeps the layout's material.
        [Theory]
        [InlineData(true, "Satin Stainless")]
        [InlineData(false, "Oak Laminate")]
        public void SelectedPanelsOnlyOrTheWholeLayoutTakeAMaterial(bool select, string newLayoutMaterial)
        {
            Design();
            // "wait 0" keeps the command list the same length when nothing is tapped; with select,
            // Back and Right are selected.
            var shown = Go((select ? $"tap {Cab}Layouts/layout_classic/Back" : "wait 0"), select ? $"tap {Cab}Layouts/layout_classic/Right" : "wait 0",
                $"click {Panels}PanelMaterialsButton", Item(Panels, "PanelMaterials", "Panel_Material Oak Laminate"), "show");
            // Split count minus one counts occurrences: 2 for the two tapped panels, 3 for all of
            // the classic layout's panels.
            Assert.Equal(select ? 2 : 3, shown.Split("= Oak Laminate [panel_oak]").Length - 1);
            shown = Go($"click {Panels}PanelLayoutsButton", Item(Panels, "PanelLayouts", "Panel_Layout Grid"), "show");
            // Grid has six panels; they get the layout's material, which stays Satin Stainless
            // when only selected panels took Oak and becomes Oak when the whole layout took it.
            Assert.Equal(6, shown.Split($"= {newLayoutMaterial} [").Length - 1);
        }

        [Fact]
        public void TheLPTrimLayoutOffersTheOptionalTrimIntoTheQuote()
        {
            Design();
            var trim = Panels + "OptionalTrim";
            // Under the starting Classic layout the trim toggle is not in the dump at all.
            Assert.DoesNotContain(trim, Go("show"));
            // Picking LP Trim shows the trim toggle; clicking it turns the option on.
            var shown = Go($"click {Panels}PanelLayoutsButton", Item(Panels, "PanelLayouts", "Panel_Layout LP Trim"), $"click {trim}", "show");
            Assert.Contains(trim, shown);
            Assert.Contains("optionalTrim=True", shown);
            // The static quote data also holds the flag, not only the printed quote.
            Assert.True(GlobalWebData.quoteData.optionalTrim);
            // Turning the trim off and returning to Classic removes both the toggle and the key
            // from the quote.
            shown = Go($"click {trim}", Item(Panels, "PanelLayouts", "Panel_Layout Classic"), "show");
            Assert.DoesNotContain(trim, shown);
            Assert.DoesNotContain("optionalTrim", shown);
        }

        [Fact]
        public void ScrollZoomsBetweenTheLimitsAndADragOrbitsThePivot()
        {
            Design();
            // Starting camera: distance 4 in front, field of view 60, no orbit.
            Assert.Contains("camera   z -4.00, field of view 60.0, orbit (0.00, 0.00, 0.00)", Go("show"));
            // Twelve steps of 120 stop at the near limit (z -1.20, field of view 40), and twenty
            // steps back stop at the far limit (z -7.50, field of view 70).
            Assert.Contains("camera   z -1.20, field of view 40.0", Go(Enumerable.Repeat("scroll 120", 12).Append("show").ToArray()));
            Assert.Contains("camera   z -7.50, field of view 70.0", Go(Enumerable.Repeat("scroll -120", 20).Append("show").ToArray()));
            Go("drag 480 0"); // a quarter of the screen's width
            // Compares to one decimal place: 120 × 480 / 1920 = 30 degrees about y.
            Assert.Equal(30f, Find<CameraReference>().transform.localEulerAngles.y, 1); // xSpeed 120 × a quarter of the width
            Assert.Contains("orbit (0.00, 30.00, 0.00)", Go("show"));
            // After orbiting, a tap still selects the panel it hits.
            Assert.Contains("layout_classic/Left = Satin Stainless [panel_stainless] \"2 - Satin Stainless\" outline on", Go($"tap {Cab}Layouts/layout_classic/Left", "wait 0.4", "show"));
            // Calls Execute directly because Run would fail the test on the error reply; a drag
            // with no numbers is refused.
            Assert.StartsWith("error: '' is not a number", Player.Execute("drag"));
        }

        [Fact]
        public void TheHeaderPopUpAndPagesFadeTheDimmer()
        {
            Design();
            // Opening the header pop-up brings the dimmer fully up.
            Assert.Contains("pop-up   DesignMenuManagerUI/HeaderMenuUI = open", Go($"click {Header}openMenuToggle", "wait 0.4", "show"));
            Assert.Contains("dimmer   DesignMenuManagerUI/HeaderMenuUI/Dimmer = 1", Go("show"));
            // Finished closes the pop-up and opens the save-name page with a prefilled file name,
            // the dimmer dropping to 0.25.
            var shown = Go($"click {Header}menuTransform/finishedButton", "wait 0.4", "show");
            Assert.Contains("pop-up   DesignMenuManagerUI/HeaderMenuUI = closed", shown);
            Assert.Contains("input    DesignMenuManagerUI/NameSaveFileUI/fileNameInput = \"Avery's Quote\"", shown);
            Assert.Contains("dimmer   DesignMenuManagerUI/HeaderMenuUI/Dimmer = 0.25", shown);
            shown = Go($"click {Menu}NameSaveFileUI/resumeButton", "wait 0.4", "show");
            Assert.DoesNotContain("NameSaveFileUI", shown);
            // Carriage returns are removed so the newline match works on either line ending; the
            // newline also keeps 0.25 from matching.
            Assert.Contains("Dimmer = 0\n", shown.Replace("\r", ""));
        }

        // Pass-through hides the rear objects; back to a front entrance shows them again, except those that start disabled,
        // and rail positions come back as they were.
        [Fact]
        public void PassThroughHidesTheRearAndAFrontEntranceRestoresIt()
        {
            Design();
            // Rail back off and bumper back on, so the restore can show that each rear position
            // returns to its own earlier state.
            Go($"click {Menu}Tabs/handrailToggle", $"set {Rails}railBackToggle off", $"set {Rails}bumperShapeDropdown 1", $"set {Rails}bumperBackToggle on");
            Assert.Contains("pos_bumper_back =", Go("show"));
            // Reopens the setup through the header menu, picks an entrance and starts customizing
            // again, returning the dump.
            string Entrance(string toggle) => Go($"click {Header}openMenuToggle", "wait 0.4", $"click {Header}menuTransform/editCabDetailsButton", "wait 0.4",
                $"click {Setup}Entrance/{toggle}", $"click {Setup}startCustomizingButton", "wait 0.5", "show");
            var shown = Entrance("passThroughToggle");
            // A pass-through entrance hides the back wall and both rear rail positions while
            // adding the rear door.
            foreach (var rear in new[] { "wall_back", "pos_back", "pos_bumper_back" }) Assert.DoesNotContain(rear + " =", shown);
            Assert.Contains("Doors/door_rear =", shown);
            Assert.Contains("passThrough=Yes", shown);
            Entrance("passThroughToggle"); // saved again unchanged
            // The front entrance brings the back wall back and removes the rear door and buttons.
            shown = Entrance("frontToggle");
            Assert.Contains("Walls/wall_back =", shown);
            Assert.Contains("RailPositions/pos_bumper_back =", shown); // it was on
            Assert.DoesNotContain("pos_back =", shown); // it was off
            Assert.DoesNotContain("door_rear", shown);
            Assert.DoesNotContain("RearButtons", shown);
            Assert.Contains("passThrough=No", shown);
        }

        [Theory]
        [InlineData(0, true, true)]
        [InlineData(1, true, false)]
        [InlineData(2, false, true)]
        public void CeilingSupportsFollowTheCeilingType(int type, bool front, bool back)
        {
            Design();
            // The dropdown is first set to another value, so the final set is always a change:
            // type 2 sets 0, then 2.
            var shown = Go($"click {Menu}Tabs/ceilingToggle", $"set {Ceiling}ceilingTypeDropdown {(type + 1) % 3}", $"set {Ceiling}ceilingTypeDropdown {type}", "show");
            Assert.Equal(front, shown.Contains("CeilingSupports/SupportFront ="));
            Assert.Equal(back, shown.Contains("CeilingSupports/SupportBack ="));
            // The ceiling object follows the type by index: 0 flat, 1 coffered, 2 valance, each in
            // White.
            Assert.Contains($"Ceilings/{new[] { "ceiling_flat", "ceiling_coffered", "ceiling_valance" }[type]} = White [ceiling_white]", shown);
        }

        [Theory]
        [InlineData(Budget.None, Budget.All, true)]
        [InlineData(Budget.Low, Budget.None, true)]
        [InlineData(Budget.Low, Budget.All, false)]
        [InlineData(Budget.Low, Budget.Low, false)]
        [InlineData(Budget.All, Budget.All, true)]
        public void AnItemIsAcceptedUnlessItsBudgetExcludesIt(Budget budget, Budget excluded, bool accepted)
        {
            var go = new GameObject("item");
            // The object is inactive before AddComponent, so Unity runs no Awake or OnEnable on
            // the item.
            go.SetActive(false);
            var item = go.AddComponent<ItemPrefabBaseClass>();
            // Sets the item's budgetToExclude field to the case's value before asking about
            // acceptance.
            Composer.Set(item, "budgetToExclude", excluded);
            // The cases: nothing chosen is accepted despite All excluded; Low is accepted with
            // nothing excluded but refused when All or Low is excluded; All is accepted with All
            // excluded.
            Assert.Equal(accepted, item.BudgetAccepted(budget));
        }

        // Materials by id: a known id puts that asset's material and id on the part; an unknown one changes nothing.
        [Theory]
        [InlineData("Ceilings/ceiling_flat", "ceiling_mirror", "Mirror")]
        [InlineData("RailPositions/pos_side", "rail_brass", "Brass")]
        [InlineData("Floor", "floor_vinyl", "Vinyl")]
        [InlineData("Floor", "no_such_id", "Granite")]
        public void MaterialsAreLookedUpById(string part, string id, string material)
        {
            Design();
            // The part is found under the running Design scene's cabinet, so its starting material
            // is the scene's.
            var go = Player.Find(Cab + part);
            // Each part type has its own lookup method; floors are the fallback branch.
            if (go.TryGetComponent(out CeilingObject ceiling)) ceiling.AssignMaterialToCeilingByID(id);
            else if (go.TryGetComponent(out RailPositionObject rail)) rail.AssignMaterialToRailingByID(id);
            else go.GetComponent<FloorObject>().AssignFlooringMaterialByID(id);
            Assert.Equal(material, go.GetComponent<MeshRenderer>().sharedMaterial.name);
            // An unknown id changes nothing, so the floor keeps Granite and its starting id
            // floor_granite.
            Assert.Equal(material == "Granite" ? "floor_granite" : id, go.GetComponent<MaterialID>().GetID());
        }
    }
}
