/*
 * An empty ElevatorObjectBase subclass that types the cabinet's bumper parts.
 */
namespace Quamelio
{
    public class BumperObject : ElevatorObjectBase
    {

    }
}
