/*
 * Seven search modes; CameraReference passes Child to AutoFindComponent.
 */
namespace Quamelio
{
	public enum AutoFindMode
	{
		Self, Child, Parent, Scene, GrandChildren, ChildRecurse, GrandChildOfTopChild
	}
}
