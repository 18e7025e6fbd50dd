/*
 * A cabinet part with no members of its own; ElevatorObjectBase supplies all behaviour.
 */
namespace Quamelio
{
    public class KicksObject : ElevatorObjectBase
    {

    }
}
