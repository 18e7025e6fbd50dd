/*
 * Empty component deriving from QuamelioMonoBehaviour; it adds no members of its own.
 */
namespace Quamelio
{
    public class DoorSelectable : QuamelioMonoBehaviour
    {

    }
}
