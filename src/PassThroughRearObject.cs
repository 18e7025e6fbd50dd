namespace Quamelio
{
    // A back-wall object, hidden while the cabinet is pass-through.
    public class PassThroughRearObject : QuamelioMonoBehaviour
    {
        public bool startsDisabled;
    }
}
