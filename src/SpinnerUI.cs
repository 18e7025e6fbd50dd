namespace Quamelio
{
    // The loading spinner. Lives in the Init scene so that every scene's onShowSpinner calls find a listener.
    public class SpinnerUI : QuamelioUI
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            EventBridge.Menu.onShowSpinner += OnShowSpinner;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBridge.Menu.onShowSpinner -= OnShowSpinner;
        }

        private void OnShowSpinner(bool show)
        {
            if (show)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }
}
