/*
 * Drives the phone app's login screen. On appearing it loads the stored configuration and picks
 * one of four modes: PIN entry, biometric, user ID and password, or QR-code setup. It does this by
 * setting three readiness flags, at most one of them true in every assignment here, plus a
 * matching prompt text. Each command handler authenticates through IdentificationService. On
 * success it stores the returned user and its permissions in TempDataStore and navigates to the
 * dashboard with a greeting. The two QR handlers first deserialize a Configuration from the code
 * and save it before logging in. Failures are logged to LogDataStore and shown as alerts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using System.Threading;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.CommunityToolkit.Helpers;
using Newtonsoft.Json;
using TellaNia.App.Phone.Views;
using ZXing.Mobile;
using ZXing;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Exposes commands and readiness flags for binding. When all three flags are false the screen
    /// is in QR-code setup mode, which is also what GetLoginText reports in that case.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// userId, password and pin are the values the login handlers read. Assigning these fields
        /// directly skips the change notification that UserId, Password and Pin raise.
        /// </summary>
        public string userId { get; set; } = String.Empty;
        public string LoginText { get => loginText; set { loginText = value; OnPropertyChanged("LoginText"); } }
        /// <summary>
        /// Backing value of LoginText. Setting it directly raises no change notification.
        /// </summary>
        public string loginText { get; set; }
        public string password { get; set; } = String.Empty;
        public string pin { get; set; } = String.Empty;
        public Command UnlockCommand { get; }
        public Command LoginCommand { get; }
        public Command FingerprintCommand { get; }
        public Command FaceRecognitionCommand { get; }
        public Command QrCodeCommand { get; }
        public Command QrCodeFileCommand { get; }
        public Command HelpCommand { get; }
        /// <summary>
        /// The offered languages are German and English, and the constructor preselects German.
        /// </summary>
        public List<String> Languages { get; set; }
        public String SelectedLanguage { get; set; }
        public Configuration Configuration { get; set; }
        public string UserId { get => userId; set { userId = value; OnPropertyChanged("UserId"); } }
        public string Password { get => password; set { password = value; OnPropertyChanged("Password"); } }
        public string Pin { get => pin; set { pin = value; OnPropertyChanged("Pin"); } }
        /// <summary>
        /// Before OnAppearing sets the mode, biometricReady starts true and the other two flags
        /// start false, so biometric mode is the initial state.
        /// </summary>
        public bool biometricReady = true;
        public bool BiometricReady { get => biometricReady; set { biometricReady = value; OnPropertyChanged("BiometricReady"); } }
        public bool pinReady = false;
        public bool PinReady { get => pinReady; set { pinReady = value; OnPropertyChanged("PinReady"); } }
        public bool loginReady = false;
        public bool LoginReady { get => loginReady; set { loginReady = value; OnPropertyChanged("LoginReady"); } }

        public LoginViewModel()
        {
            UnlockCommand = new Command(OnUnlockClicked);
            LoginCommand = new Command(OnLoginClicked);
            FingerprintCommand = new Command(OnFingerprintClicked);
            FaceRecognitionCommand = new Command(OnFaceRecognitionClicked);
            QrCodeCommand = new Command(OnQrCodeClicked);
            QrCodeFileCommand = new Command(OnQrCodeFileClicked);
            HelpCommand = new Command(OnHelpClicked);
            Languages = new List<string> { AppResources.German, AppResources.English };
            SelectedLanguage = AppResources.German;
        }

        /// <summary>
        /// The order of checks matters. PinNecessary is checked first and overrides everything,
        /// then configuration completeness, then biometric availability. For example, a complete
        /// configuration on Android where fingerprint reports Available ends in biometric mode. The
        /// same configuration without it ends in ID and password mode, and an incomplete
        /// configuration ends in QR-code mode.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            // This is awaited before any flag is set, so the chosen mode follows the stored
            // configuration. If loading fails, Configuration keeps whatever value it held before.
            await GetConfiguration();
            
            if (Configuration.PinNecessary)
            {
                LoginText = AppResources.TextPinReady;
                Pin = String.Empty;
                PinReady = true;
                BiometricReady = false;
                LoginReady = false;
                return;
            }

            if (ConfigurationReady())
            {
                if (BiometricEnabled())
                {
                    LoginText = AppResources.TextBiometricReady;            
                    PinReady = false;
                    BiometricReady = true;
                    LoginReady = false;
                }
                else
                {
                    LoginText = AppResources.TextLoginReady;
                    PinReady = false;
                    BiometricReady = false;
                    LoginReady = true;
                }
            } else
            {
                LoginText = AppResources.TextQrCodeReady;
                PinReady = false;
                BiometricReady = false;
                LoginReady = false;
            }
        }

        /// <summary>
        /// IsBusy is set around the store read and cleared in finally, so a failed load does not
        /// leave the busy indicator on. Errors are logged and alerted, not rethrown.
        /// </summary>
        private async Task GetConfiguration()
        {
            IsBusy = true;
            try
            {
                Configuration = await ConfigurationDataStore.GetConfigurationAsync();
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorGetConfiguration, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Configuration is treated as ready only if AppLink, AppKey and ApiKey are all non-empty
        /// and TenantID is non-zero. Any exception during the check is logged and alerted, and the
        /// method returns false.
        /// </summary>
        private bool ConfigurationReady()
        {
            try
            {
                if (Configuration != null)
                {
                    if (String.IsNullOrEmpty(Configuration.AppLink))
                    {
                        return false;
                    }

                    if (String.IsNullOrEmpty(Configuration.AppKey))
                    {
                        return false;
                    }

                    if (String.IsNullOrEmpty(Configuration.ApiKey))
                    {
                        return false;
                    }

                    if (Configuration.TenantID == 0)
                    {
                        return false;
                    }
                }               
            } catch (Exception ex)
            {
                LogDataStore.AddLogAsync(new Log(ex));
                Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorCheckConfiguration, AppResources.Ok);
                return false;
            }

            return true;
        }

        /// <summary>
        /// On Android this waits synchronously for the fingerprint plugin's availability result,
        /// with alternative authentication disallowed. On iOS it defers to BiometricService. Every
        /// other platform returns false.
        /// </summary>
        private bool BiometricEnabled()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (CrossFingerprint.Current.GetAvailabilityAsync(false).Result == FingerprintAvailability.Available)
                {
                    return true;
                }
            } else if (Device.RuntimePlatform == Device.iOS)
            {
                if (BiometricService.BiometricEnabled())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Derives the prompt from the flags rather than from LoginText. Precedence is login, then
        /// biometric, then PIN, with the QR-code text when no flag is set.
        /// </summary>
        public String GetLoginText()
        {
            if (LoginReady)
            {
                return AppResources.TextLoginReady;
            }
            else if (BiometricReady)
            {
                return AppResources.TextBiometricReady;
            }
            else if (PinReady)
            {
                return AppResources.TextPinReady;
            }

            return AppResources.TextQrCodeReady;
        }

        /// <summary>
        /// Wraps AuthenticateAsync so that plugin or login exceptions become a logged login-failed
        /// alert instead of escaping this async void handler.
        /// </summary>
        private async void OnFingerprintClicked(object obj)
        {
            try
            {
                await AuthenticateAsync("Bitte legen sie Ihren Finger auf den Sensor!", AppResources.Abord);
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
            }
        }

        /// <summary>
        /// Shows the fingerprint plugin's dialog with alternative authentication disabled and
        /// confirmation required. The single caller passes only a reason and a cancel title. A
        /// successful scan logs in with the fingerprint credential type. A failed or cancelled scan
        /// shows the plugin's own error message.
        /// </summary>
        private async Task AuthenticateAsync(String reason, String cancel = null, String fallback = null, string tooFast = null)
        {
            var cts = new CancellationTokenSource();

            var config = new AuthenticationRequestConfiguration("TellaNia 5.0", reason)
            {
                CancelTitle = cancel,
                FallbackTitle = fallback,
                AllowAlternativeAuthentication = false,
                ConfirmationRequired = true
            };

            var result = await CrossFingerprint.Current.AuthenticateAsync(config, cts.Token);

            if (result.Authenticated)
            {
                // This is the success path every handler repeats: store the user, then load
                // permissions and navigate only when the stored user is non-null. A null user
                // means the message to show comes from IdentificationService.GetError().
                TempDataStore.SetUser(await IdentificationService.Login(Credentials.LOGIN_APP_FINGERPRINT));

                if (TempDataStore.GetUser() != null)
                {
                    TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                    // The title is the greeting text followed by the user's Vorname and Nachname,
                    // separated by single spaces. It is passed to the dashboard as the Name query
                    // parameter.
                    String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                    // The // prefix makes this an absolute Shell route, so the dashboard replaces
                    // the login page rather than being pushed on top of it.
                    await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, result.ErrorMessage, AppResources.Ok);
            }
        }

        /// <summary>
        /// Uses BiometricService's check instead of the fingerprint plugin. A false result ends the
        /// method silently, with no alert.
        /// </summary>
        private async void OnFaceRecognitionClicked(object obj)
        {
            try
            {
                bool identifaction = await BiometricService.AuthenticateUserIDWithTouchID();
                if (identifaction)
                {
                    TempDataStore.SetUser(await IdentificationService.Login(Credentials.LOGIN_APP_FACE));

                    if (TempDataStore.GetUser() != null)
                    {
                        TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                        String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                        await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                    }
                }
            } catch(Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
            }
        }

        /// <summary>
        /// Logs in with the entered PIN. Unlike the other handlers, exceptions here report
        /// activation failure rather than login failure.
        /// </summary>
        private async void OnUnlockClicked(object obj)
        {
            try
            {
                TempDataStore.SetUser(await IdentificationService.Login(pin, Credentials.LOGIN_APP_PIN));

                if (TempDataStore.GetUser() != null)
                {
                    TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                    String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                    await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                }
            } catch(Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorActivationFailed, AppResources.Ok);
            }
        }

        /// <summary>
        /// Logs in with the user ID and password fields and follows the shared success path. When
        /// no user comes back, it may switch modes before showing the service's error.
        /// </summary>
        private async void OnLoginClicked(object obj)
        {
            try
            {
                TempDataStore.SetUser(await IdentificationService.Login(userId, password, Credentials.LOGIN_APP_ID_PWD));

                if (TempDataStore.GetUser() != null)
                {
                    TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                    String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                    await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                }
                else
                {
                    // Error code 205 switches the screen to PIN mode with an emptied PIN. The
                    // switch happens before the error message is displayed.
                    if (IdentificationService.GetError().Code == 205)
                    {
                        LoginText = AppResources.TextPinReady;
                        Pin = String.Empty;
                        PinReady = true;
                        BiometricReady = false;
                        LoginReady = false;
                    }

                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                }
            } catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
            }
        }

        /// <summary>
        /// Scans with the camera. A cancelled scan yields null, and the method then returns without
        /// any message. The scanned text must be JSON for a Configuration, which is saved and then
        /// used to log in with the QR-code credential type.
        /// </summary>
        private async void OnQrCodeClicked(object obj)
        {
            var scanner = new MobileBarcodeScanner();
            scanner.TopText = AppResources.MessageScanQrCode;
            scanner.BottomText = AppResources.MessageWait;
            scanner.CancelButtonText = AppResources.Cancel;
            scanner.FlashButtonText = AppResources.Lightning;

            Result result = (await scanner.Scan() as Result);

            if (result != null)
            {
                try
                {
                    Configuration = JsonConvert.DeserializeObject<Configuration>(result.Text);

                    if (Configuration != null)
                    {
                        // save configuration
                        Configuration.Id = 1;
                        
                        // Every scanned configuration is saved with Id 1. The save is awaited, so
                        // it completes before the login call starts.
                        await ConfigurationDataStore.AddConfigurationAsync(Configuration);

                        TempDataStore.SetUser(await IdentificationService.Login(Credentials.LOGIN_APP_QRCODE));

                        if (TempDataStore.GetUser() != null)
                        {
                            TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                            String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                            await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                        }
                        else
                        {
                            // Same error-code-205 switch to PIN mode as in OnLoginClicked.
                            if (IdentificationService.GetError().Code == 205)
                            {
                                LoginText = AppResources.TextPinReady;
                                Pin = String.Empty;
                                PinReady = true;
                                BiometricReady = false;
                                LoginReady = false;
                            }

                            await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
                    }
                } catch (Exception ex)
                {
                    // Parse, storage and login failures are logged and all end in the same
                    // login-failed alert.
                    await LogDataStore.AddLogAsync(new Log(ex));
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
                }
            }
        }

        /// <summary>
        /// Reads a QR code from a gallery photo instead of the camera. A cancelled pick, or a file
        /// name not ending in jpg, jpeg, png or bmp, ends the method with no message. The extension
        /// check ignores case, so CODE.PNG passes. Decoded text then follows the same parse, save
        /// and login path as OnQrCodeClicked, using the QR-code-file credential type.
        /// </summary>
        private async void OnQrCodeFileClicked(object obj)
        {
            try
            {
                var options = new PickOptions
                {
                    PickerTitle = AppResources.Title
                };

                var myPhoto = await MediaPicker.PickPhotoAsync();
                if (myPhoto != null)
                {
                    if (myPhoto.FileName.EndsWith("jpg", StringComparison.OrdinalIgnoreCase) ||
                         myPhoto.FileName.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase) ||
                         myPhoto.FileName.EndsWith("png", StringComparison.OrdinalIgnoreCase) ||
                         myPhoto.FileName.EndsWith("bmp", StringComparison.OrdinalIgnoreCase)
                        )
                    {
                        // Text that is not valid JSON throws and is caught below. Text that
                        // deserializes to null takes the else branch. Both cases end in the
                        // login-failed alert.
                        String result = BarcodeService.ReadQrCodeFromFile(myPhoto.FullPath);
                        Configuration = JsonConvert.DeserializeObject<Configuration>(result);

                        if (Configuration != null)
                        {
                            // save configuration
                            Configuration.Id = 1;

                            await ConfigurationDataStore.AddConfigurationAsync(Configuration);

                            TempDataStore.SetUser(await IdentificationService.Login(Credentials.LOGIN_APP_QRCODE_FILE));

                            if (TempDataStore.GetUser() != null)
                            {
                                TempDataStore.SetPermissions(await IPermissionService.GetPermissionsAsync());
                                String title = AppResources.Hello + " " + TempDataStore.GetUser().Vorname + " " + TempDataStore.GetUser().Nachname;
                                await Shell.Current.GoToAsync("//DashboardPage?Name=" + title);
                            }
                            else
                            {
                                if (IdentificationService.GetError().Code == 205)
                                {
                                    LoginText = AppResources.TextPinReady;
                                    Pin = String.Empty;
                                    PinReady = true;
                                    BiometricReady = false;
                                    LoginReady = false;
                                }

                                await Application.Current.MainPage.DisplayAlert(AppResources.Error, IdentificationService.GetError().Message, AppResources.Ok);
                            }
                        } else
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
                        }
                    }
                }
             
            } catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoginFailed, AppResources.Ok);
            }
        }

        /// <summary>
        /// The interpolation produces the relative route HelpPage?HelpId=1, opening the help page
        /// for entry 1.
        /// </summary>
        async void OnHelpClicked(object obj)
        {
            await Shell.Current.GoToAsync($"{nameof(HelpPage)}?{nameof(HelpViewModel.HelpId)}={1}");
        }
    }

}
