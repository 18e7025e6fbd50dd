/*
 * Horizontal alignment choices Left, Center and Right, valued 0 to 2.
 */
namespace Quamelio
{
	public enum Align
	{
		Left, Center, Right
	}
}
