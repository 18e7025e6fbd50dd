/*
 * A cabinet part that adds nothing; its behaviour all comes from ElevatorObjectBase.
 */
namespace Quamelio
{
    public class LightingObject : ElevatorObjectBase
    {

    }
}
