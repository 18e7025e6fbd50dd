namespace Quamelio
{
    // Per-call options of QuamelioUI.Show/Hide. No option is used yet.
    public struct QuamelioUITransition
    {
    }
}
