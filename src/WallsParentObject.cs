/*
 * Component type that adds no members to QuamelioMonoBehaviour.
 */
namespace Quamelio
{
    public class WallsParentObject : QuamelioMonoBehaviour
    {

    }
}
