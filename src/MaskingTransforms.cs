/*
 * Declares no members of its own beyond those of QuamelioMonoBehaviour.
 */
namespace Quamelio
{
    public class MaskingTransforms : QuamelioMonoBehaviour
    {

    }
}
