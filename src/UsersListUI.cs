/*
 * Page type that adds nothing to QuamelioUI; UserClient_Prefab finds it to hide it.
 */
namespace Quamelio
{
    public class UsersListUI : QuamelioUI
    {

    }
}
