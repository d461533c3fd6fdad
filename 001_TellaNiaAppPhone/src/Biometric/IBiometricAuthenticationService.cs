/*
 * Contract for a device biometric check: report its kind, say whether it is enabled, and prompt
 * the user.
 */
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Biometric
{
    public interface IBiometricAuthenticationService
    {
        string GetAuthenticationType();

        Task<bool> AuthenticateUserIDWithTouchID();

        bool BiometricEnabled();
    }
}
