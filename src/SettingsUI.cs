/*
 * A UI page with no members beyond QuamelioUI's show and hide.
 */
namespace Quamelio
{
    public class SettingsUI : QuamelioUI
    {

    }
}
