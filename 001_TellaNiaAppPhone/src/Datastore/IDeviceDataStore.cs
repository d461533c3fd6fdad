/*
 * Contract for keeping one device record: add, update, delete and load it.
 */
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Datastore
{
    public interface IDeviceDataStore<T>
    {
        Task<bool> AddDeviceAsync(T device);

        Task<bool> UpdateDeviceAsync(T device);

        Task<bool> DeleteDeviceAsync();

        Task<T> GetDeviceAsync();
    }
}
