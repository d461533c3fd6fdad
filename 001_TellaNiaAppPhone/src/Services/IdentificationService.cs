/*
 * Authenticates the app against a REST backend and ends sessions there, saving the token the
 * server returns in the configuration store so other services can send it with later calls. Each
 * public method reads the stored configuration, points the shared RestSharp options at its AppLink
 * and recreates the client before building the request, so a changed link takes effect on the next
 * call. The three Login overloads send the same credential shape (user ID with SHA1 password hash,
 * a PIN, or neither) plus app key, tenant, device ID and the last Wi-Fi or Ethernet MAC and IPv4
 * address found. Failures are logged through the inherited log store and rethrown, while error
 * code 205 instead switches the configuration to require a PIN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Exceptions;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Options, Client, Error and LogDataStore are not declared here and come from BaseService; all
    /// requests go through that shared client.
    /// </summary>
    public class IdentificationService : BaseService, IIdentificationService<User>
    {
        /// <summary>
        /// These expression-bodied properties ask DependencyService again on every access instead
        /// of caching the resolved instance.
        /// </summary>
        private IDeviceDataStore<DeviceInfo> DeviceDataStore => DependencyService.Get<IDeviceDataStore<DeviceInfo>>();
        private IConfigurationDataStore<Configuration> ConfigurationDataStore => DependencyService.Get<IConfigurationDataStore<Configuration>>();
        private INetworkInfoService NetworkInfoService => DependencyService.Get<INetworkInfoService>();

        /// <summary>
        /// Fetches the version string from app/2.0/version without first checking network access,
        /// unlike the login and logout methods.
        /// </summary>
        public async Task<string> Version()
        {
            RestResponse<string> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                // The client is recreated after BaseUrl is set so that it is built from options
                // holding the AppLink just read from the stored configuration.
                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/version"), Method.Get);

                response = await this.Client.ExecuteGetAsync<String>(request);

                if (response.IsSuccessful)
                    return response.Data;
                // On a non-success status the response body is read as the server's Error model
                // and kept in the Error property before being thrown inside a ServiceException.
                this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                throw new ServiceException(this.Error);
            }
            catch (Exception e)
            {
                // The catch also receives the ServiceException thrown above, so every failure of
                // this method is logged here and then rethrown to the caller.
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Logs in with a user ID and password. Returns the User on success, returns null when the
        /// network check fails or when the server answers with error code 205, and throws
        /// otherwise. On success and on code 205 the updated configuration is saved, so the stored
        /// token and PinNecessary flag follow the last such answer.
        /// </summary>
        public async Task<User> Login(string userid, string password, int logintype)
        {
            RestResponse<User> response = null;
            try
            {
                if (this.CheckNetworkAccess())
                {
                    var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                    this.Options.BaseUrl = new Uri(configuration.AppLink);
                    this.CreateClient(this.Options);

                    // The tenant entry sends an empty string rather than null when no ApiKey is
                    // configured, and TenantID is sent as text.
                    var mandant = new Mandant()
                    {
                        ApiKey = configuration.ApiKey ?? "",
                        TenantId = configuration.TenantID.ToString()
                    };

                    // Only the SHA1 hex digest of the password is sent; the MAC and IP fields come
                    // from the helpers at the end of the class and are empty strings when no
                    // matching interface or address is found.
                    var credentials = new Credentials()
                    {
                        Userid = userid,
                        Password = GetPwdHashSHA1(password),
                        AppKey = configuration.AppKey,
                        MacAddress = this.GetMacAddress(),
                        IpAddress = this.GetIpAddress(),
                        DeviceInfo = this.GetDeviceId(),
                        Mandanten = new List<Mandant> { mandant },
                        Type = logintype
                    };

                    var request = new RestRequest(String.Format("app/2.0/login"), Method.Post);
                    request.AddJsonBody(credentials);

                    response = await this.Client.ExecutePostAsync<User>(request);

                    if (response.IsSuccessful)
                    {
                        // Saving the returned token here is what InfoService, MappeService and
                        // PermissionService depend on, since they read Token from the same
                        // configuration for their headers.
                        configuration.Token = response.Data.Token;
                        configuration.PinNecessary = false;

                        await ConfigurationDataStore.AddConfigurationAsync(configuration);

                        return response.Data;
                    }
                    else
                    {
                        this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);

                        // Code 205 is not treated as a failure: the token is cleared, PinNecessary
                        // is set, the configuration is saved and null is returned without logging
                        // or throwing.
                        if (this.Error.Code == 205)
                        {
                            configuration.Token = "";
                            configuration.PinNecessary = true;

                            await ConfigurationDataStore.AddConfigurationAsync(configuration);
                            return null;
                        }
                        else
                        {
                            // Other errors are logged here and again by the catch block below,
                            // which also receives this ServiceException.
                            await this.LogDataStore.AddLogAsync(new Models.Log(this.Error));

                            throw new ServiceException(this.Error);
                        }
                    }
                }
                // Without network access nothing is sent; the condition is only logged and null
                // returned, the same value a 205 answer produces, so callers cannot tell the two
                // apart by the result alone.
                await this.LogDataStore.AddLogAsync(new Models.Log(AppResources.ErrorNetworkAccess));
                return null;
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Logs in with a PIN only, sending empty user ID and password. Unlike the other overloads
        /// it has no 205 case and never returns null: every error response and a missing network
        /// both end in a ServiceException.
        /// </summary>
        public async Task<User> Login(string pin, int logintype)
        {
            RestResponse<User> response = null;
            try
            {
                if (this.CheckNetworkAccess())
                {
                    var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                    this.Options.BaseUrl = new Uri(configuration.AppLink);
                    this.CreateClient(this.Options);

                    var mandant = new Mandant()
                    {
                        ApiKey = configuration.ApiKey ?? "",
                        TenantId = configuration.TenantID.ToString()
                    };

                    var credentials = new Credentials()
                    {
                        Userid = "",
                        Password = "",
                        
                        Pin = pin,
                        
                        AppKey = configuration.AppKey,
                        MacAddress = this.GetMacAddress(),
                        IpAddress = this.GetIpAddress(),
                        DeviceInfo = this.GetDeviceId(),
                        Mandanten = new List<Mandant> { mandant },
                        Type = logintype
                    };

                    var request = new RestRequest(String.Format("app/2.0/login"), Method.Post);
                    request.AddJsonBody(credentials);

                    response = await this.Client.ExecutePostAsync<User>(request);

                    if (response.IsSuccessful)
                    {
                        configuration.Token = response.Data.Token;
                        configuration.PinNecessary = false;

                        await ConfigurationDataStore.AddConfigurationAsync(configuration);

                        return response.Data;
                    }
                    else
                    {
                        this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                        await this.LogDataStore.AddLogAsync(new Models.Log(this.Error));

                        throw new ServiceException(this.Error);
                    }
                }
                // Missing network access becomes a ServiceException carrying Error code 301
                // instead of a null result, so callers of this overload must handle the exception.
                await this.LogDataStore.AddLogAsync(new Models.Log(AppResources.ErrorNetworkAccess));
                throw new ServiceException(new Models.Error(301));
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Logs in with neither credentials nor PIN, sending only the app, device and tenant data
        /// and the login type; its result handling matches the password overload, and it also
        /// writes a "Login OK" log entry on success.
        /// </summary>
        public async Task<User> Login(int logintype)
        {
            RestResponse<User> response = null;
            try
            {
                if (this.CheckNetworkAccess())
                {
                    var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                    this.Options.BaseUrl = new Uri(configuration.AppLink);
                    this.CreateClient(this.Options);

                    var mandant = new Mandant()
                    {
                        ApiKey = configuration.ApiKey ?? "",
                        TenantId = configuration.TenantID.ToString()
                    };

                    var credentials = new Credentials()
                    {
                        Userid = "",
                        Password = "",

                        AppKey = configuration.AppKey,
                        MacAddress = this.GetMacAddress(),
                        IpAddress = this.GetIpAddress(),
                        DeviceInfo = this.GetDeviceId(),
                        Mandanten = new List<Mandant> { mandant },
                        Type = logintype
                    };

                    var request = new RestRequest(String.Format("app/2.0/login"), Method.Post);
                    request.AddJsonBody(credentials);

                    response = await this.Client.ExecutePostAsync<User>(request);

                    if (response.IsSuccessful)
                    {
                        configuration.Token = response.Data.Token;
                        configuration.PinNecessary = false;

                        await ConfigurationDataStore.AddConfigurationAsync(configuration);
                        await this.LogDataStore.AddLogAsync(new Models.Log("Login OK"));
                        return response.Data;
                    }
                    else
                    {
                        this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                        
                        if (this.Error.Code == 205)
                        {
                            configuration.Token = "";
                            configuration.PinNecessary = true;

                            await ConfigurationDataStore.AddConfigurationAsync(configuration);
                            return null;
                        }
                        else
                        {
                            await this.LogDataStore.AddLogAsync(new Models.Log(this.Error));

                            throw new ServiceException(this.Error);
                        }
                    }
                }
                await this.LogDataStore.AddLogAsync(new Models.Log(AppResources.ErrorNetworkAccess));
                return null;
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Posts to app/2.0/logout with the user's token in a Token header and does not inspect the
        /// response. Without network access it only logs and returns normally, and in no case does
        /// it clear the token stored in the configuration.
        /// </summary>
        public async Task Logout(User user)
        {
            try
            {
                if (this.CheckNetworkAccess())
                {
                    var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                    this.Options.BaseUrl = new Uri(configuration.AppLink);
                    this.CreateClient(this.Options);

                    var request = new RestRequest(String.Format("app/2.0/logout"), Method.Post);

                    // A null user throws here before any request is sent, and that exception is
                    // logged and rethrown by the catch block.
                    request.AddHeader("Token", user.Token);

                    await this.Client.PostAsync(request);
                    return;
                }
                await this.LogDataStore.AddLogAsync(new Models.Log(AppResources.ErrorNetworkAccess));
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }

        }

        public static string GetPwdHashSHA1(string strToHash)
        {
            byte[] dataToHash = Encoding.UTF8.GetBytes(strToHash);

#pragma warning disable CA1416 // Validate platform compatibility
            byte[] hashValue = SHA1.Create().ComputeHash(dataToHash);
#pragma warning restore CA1416 // Validate platform compatibility

            return ToHexString(hashValue);
        }
        /// <summary>
        /// Same steps as GetPwdHashSHA1 but with MD5, giving 32 uppercase hex characters.
        /// </summary>
        public static string GetPwdHashMD5(string strToHash)
        {
            byte[] dataToHash = Encoding.UTF8.GetBytes(strToHash);
#pragma warning disable CA1416 // Validate platform compatibility
            byte[] hashValue = MD5.Create().ComputeHash(dataToHash);
#pragma warning restore CA1416 // Validate platform compatibility

            return ToHexString(hashValue);
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, high nibble first, into a builder presized to
        /// twice the byte count; an empty array gives an empty string and null throws
        /// ArgumentNullException.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            StringBuilder stringBuilder = new StringBuilder(bytes.Length * 2);
            foreach (byte value in bytes)
            {
                // For the byte 0x3C, value >> 4 is 3 and value & 0xF is 12, so '3' and then 'C'
                // are appended.
                stringBuilder.Append("0123456789ABCDEF"[value >> 4]);
                stringBuilder.Append("0123456789ABCDEF"[value & 0xF]);
            }

            return stringBuilder.ToString();
        }


        private string GetDeviceId()
        {

            // The device ID sent with the login comes from the platform NetworkInfoService.
            string deviceId = NetworkInfoService.GetDeviceId();

            this.DeviceDataStore.GetDeviceAsync();

            return deviceId;
        }

        /// <summary>
        /// Scans every network interface and keeps the address of the last Wi-Fi or Ethernet one
        /// found, overwriting earlier matches; returns an empty string when none match.
        /// </summary>
        private string GetMacAddress()
        {

            string macAddresses = String.Empty;

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    // BitConverter.ToString formats the bytes as hyphen-separated hex pairs, so
                    // bytes 00 1A 2B give "00-1A-2B"; an empty address gives an empty string.
                    macAddresses = BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes());
                }
            }

            return macAddresses;
        }

        /// <summary>
        /// Walks the same Wi-Fi and Ethernet interfaces as GetMacAddress and keeps only the last
        /// IPv4 unicast address seen across all of them; IPv6 addresses are skipped and the result
        /// is empty when no IPv4 address exists.
        /// </summary>
        private string GetIpAddress()
        {

            string ipAddresses = String.Empty;

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                    {

                        if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            ipAddresses = address.Address.ToString();

                    }

                }
            }

            return ipAddresses;
        }
    }
}
