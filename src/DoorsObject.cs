/*
 * Cabinet part type for doors that adds nothing to ElevatorObjectBase.
 */
namespace Quamelio
{
    public class DoorsObject : ElevatorObjectBase
    {

    }
}
