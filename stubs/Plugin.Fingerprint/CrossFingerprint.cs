// Stand-in for Plugin.Fingerprint (not served by any registry here): the sensor is the console.
// A finger counts as enrolled only when the environment variable FINGERPRINT_ENROLLED=1; then each
// authentication asks "does the finger match? (y/n)" and reads one line: y matches, an empty line cancels.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new ConsoleFingerprint();

        internal static Func<object> CurrentActivityResolver { get; private set; }

        /// <summary>
        /// ConsoleFingerprint never reads the stored resolver, unlike the plugin, which uses it on
        /// Android to find the activity that shows its dialog.
        /// </summary>
        public static void SetCurrentActivityResolver(Func<object> resolver) => CurrentActivityResolver = resolver;
    }

    internal class ConsoleFingerprint : IFingerprint
    {
        private static bool Enrolled => Environment.GetEnvironmentVariable("FINGERPRINT_ENROLLED") == "1";

        /// <summary>
        /// allowAlternativeAuthentication is ignored here; the plugin takes it into account, for
        /// example to allow the device PIN.
        /// </summary>
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false) =>
            Task.FromResult(Enrolled ? FingerprintAvailability.Available : FingerprintAvailability.NoFingerprint);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken = default)
        {
            if (!Enrolled)
            {
                return Task.FromResult(new FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus.NotAvailable, "No fingerprint enrolled"));
            }
            Console.WriteLine($"Fingerprint [{config.Title}] {config.Reason}: does the finger match? (y/n, empty line = {config.CancelTitle ?? "cancel"})");
            var answer = Console.ReadLine();
            // The token is checked only after ReadLine returns, so cancelling cannot interrupt the
            // wait as it would in the plugin.
            if (cancellationToken.IsCancellationRequested || string.IsNullOrWhiteSpace(answer))
            {
                return Task.FromResult(new FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus.Canceled, "Fingerprint authentication cancelled"));
            }
            return Task.FromResult(answer.Trim().Equals("y", StringComparison.OrdinalIgnoreCase)
                ? new FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus.Succeeded, null)
                : new FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus.Failed, "Fingerprint not recognized"));
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken = default);
    }

    public enum FingerprintAvailability
    {
        Available,
        NoFingerprint
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        Failed,
        Canceled,
        NotAvailable
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResult(FingerprintAuthenticationResultStatus status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }

        public FingerprintAuthenticationResultStatus Status { get; }

        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public string ErrorMessage { get; }
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }

        public string FallbackTitle { get; set; }

        public bool AllowAlternativeAuthentication { get; set; }

        public bool ConfirmationRequired { get; set; } = true;
    }
}
