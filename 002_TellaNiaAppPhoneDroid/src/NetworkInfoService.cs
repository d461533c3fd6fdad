/*
 * Android implementation of INetworkInfoService, registered with the Forms dependency service. The
 * MAC and IP queries return an empty string. The device id comes from the secure settings store.
 * Each method logs an exception through the log data store and then throws it again.
 */
using System;
using Java.Net;
using Android.Provider;
using System.Net.NetworkInformation;
using Xamarin.Forms;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;

[assembly: Dependency(typeof(TellaNia.App.Phone.Droid.NetworkInfoService))]
namespace TellaNia.App.Phone.Droid
{
    public class NetworkInfoService : INetworkInfoService
    {
        protected ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();

        public string GetMacAddress()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                LogDataStore.AddLogAsync(new Log(ex));

                throw ex;
            }
        }

        public string GetIpAddress()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                LogDataStore.AddLogAsync(new Log(ex));

                throw ex;
            }
        }

        public string GetDeviceId()
        {
            try
            {
                // Reads the ANDROID_ID secure setting through the application context's content
                // resolver.
                string id = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
                return id;
            }
            catch (Exception ex)
            {
                LogDataStore.AddLogAsync(new Log(ex));

                throw ex;
            }
        }
    }
}
