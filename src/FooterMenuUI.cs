/*
 * Shows or hides this panel each time the menu event bridge raises its footer show/hide event,
 * listening only while the component is enabled.
 */
namespace Quamelio {

    public class FooterMenuUI : QuamelioUI {

        protected override void OnEnable() {
            base.OnEnable();
            EventBridge.Menu.onHideShowFooterMenu += OnShowHide;
        }
        protected override void OnDisable() {
            base.OnDisable();
            EventBridge.Menu.onHideShowFooterMenu -= OnShowHide;
        }

        private void OnShowHide(bool show) {
            if (show) { Show(); }
            else { Hide(); }
        }
    }
}
