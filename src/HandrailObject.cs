/*
 * A type with no members of its own beyond ElevatorObjectBase.
 */
namespace Quamelio
{
    public class HandrailObject : ElevatorObjectBase
    {

    }
}
