/*
 * Contract that returns the MAC address, IP address and device id, each as a string.
 */
using System.Net.NetworkInformation;

namespace TellaNia.App.Phone.Services
{
    public interface INetworkInfoService
    {
        string GetMacAddress();
        string GetIpAddress();
        string GetDeviceId();
    }
}
