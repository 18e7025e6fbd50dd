/*
 * Page type that adds no members to QuamelioUI.
 */
namespace Quamelio
{
    public class WelcomeUI : QuamelioUI
    {

    }
}
