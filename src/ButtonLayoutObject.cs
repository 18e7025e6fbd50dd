/*
 * An empty ElevatorObjectBase subclass; the Design scene puts one on each button-layout part.
 */
namespace Quamelio
{
    public class ButtonLayoutObject : ElevatorObjectBase
    {

    }
}
