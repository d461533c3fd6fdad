/*
 * Contract to get and set a user, a permissions set and one selected right.
 */
using TellaNia.App.Phone.Models;

namespace TellaNia.App.Phone.Datastore
{
    public interface ITempDataStore
    {
        User GetUser();

        void SetUser(User user);

        Permissions GetPermissions();

        void SetPermissions(Permissions permissions);

        Right GetSelectedRight();

        void SetSelectedRight(Right right);
    }
}
