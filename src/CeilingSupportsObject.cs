/*
 * Component that holds one serialized Option reference and adds no behavior of its own.
 */
namespace Quamelio
{
    public class CeilingSupportsObject : QuamelioMonoBehaviour
    {
        public Option option;
    }
}
