using TellaNia.App.Phone.Models;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for server version checks, login and logout. The three Login overloads differ only
    /// in the credentials passed: user id with password, a PIN alone, or none at all. The logintype
    /// value tells the implementation which kind of login is meant. Logout returns a task, so a
    /// caller awaits it and catches its failure.
    /// </summary>
    public interface IIdentificationService<T>
    {
        /// <summary>
        /// Checks the Version of the Server
        /// </summary>
        /// <returns><see cref="Task"/>Server version.</returns>
        Task<string> Version();

        /// <summary>
        /// User login.
        /// </summary>
        /// <param name="userid"><see cref="string"/>userid used when loging in.</param>
        /// <param name="password"><see cref="string"/>password used when loging in.</param>
        /// <param name="logintype"><see cref="int"/>logintype used when loging in.</param>
        /// <returns><see cref="Task"/>login.</returns>
        Task<T> Login(string userid, string password, int logintype);

        /// <summary>
        /// User login.
        /// </summary>
        /// <param name="pin"><see cref="string"/>pin used when loging in.</param>
        /// <param name="logintype"><see cref="int"/>logintype used when loging in.</param>
        /// <returns><see cref="Task"/>login.</returns>
        Task<T> Login(string pin, int logintype);

        /// <summary>
        /// User login.
        /// </summary>
        /// <param name="logintype"><see cref="int"/>logintype used when loging in.</param>
        /// <returns><see cref="Task"/>login.</returns>
        Task<T> Login(int logintype);

        /// <summary>
        /// User logout.
        /// </summary>
        /// <param name="user"><see cref="User"/>User to logout.</param>
        Task Logout(User user);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
