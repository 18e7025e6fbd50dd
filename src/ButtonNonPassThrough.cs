/*
 * An empty QuamelioMonoBehaviour that marks the cabinet's RearButtons part.
 */
namespace Quamelio
{
    public class ButtonNonPassThrough : QuamelioMonoBehaviour
    {

    }
}
