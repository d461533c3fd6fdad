/*
 * Holds a user, a permissions set and a selected right in fields of one instance, each null until
 * set and never written to the database. The getters return the same object that was set, so
 * changes to it are shared by every holder.
 */
using TellaNia.App.Phone.Models;

namespace TellaNia.App.Phone.Datastore
{
    public class TempDataStore : BaseDataStore, ITempDataStore
    {
        User user = null;

        Permissions permissions = null;

        Right selectedRight = null;

        public TempDataStore() { }

        public User GetUser()
        {
            return user;
        }

        public void SetUser(User user)
        {
            this.user = user;
        }

        public Permissions GetPermissions()
        {
            return permissions;
        }

        public void SetPermissions(Permissions permissions)
        {
            this.permissions = permissions;
        }

        public Right GetSelectedRight()
        {
            return selectedRight;
        }

        public void SetSelectedRight(Right right)
        {
            selectedRight = right;
        }
    }
}
