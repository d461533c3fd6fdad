/*
 * Stores one device record as SQLite row 1 in BramedexApp.db and caches it in DeviceInfo.
 * GetDeviceAsync creates the record on first use with a random GUID and a local timestamp, so
 * later calls return the same GUID until the row is deleted. Errors are logged through the log
 * store and rethrown.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace TellaNia.App.Phone.Datastore
{
    public class DeviceDataStore : BaseDataStore, IDeviceDataStore<DeviceInfo>
    {
        public DeviceInfo DeviceInfo { get; set; }

        SQLiteConnection Connection { get; set; }

        public DeviceDataStore()
        {
            var file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var path = Path.Combine(file, "BramedexApp.db");

            Connection = new SQLiteConnection(path, true);

            Connection.CreateTable<DeviceInfo>();
        }

        public async Task<bool> AddDeviceAsync(DeviceInfo deviceInfo)
        {
            try
            {
                // Inserts when row 1 is absent, otherwise updates by the passed object's primary
                // key; the row is then read back into the cache.
                DeviceInfo = Connection.Find<DeviceInfo>(1);

                if (DeviceInfo == null)
                {
                    Connection.Insert(deviceInfo);
                }
                else
                {
                    Connection.Update(deviceInfo);
                }

                DeviceInfo = Connection.Find<DeviceInfo>(1);                

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> UpdateDeviceAsync(DeviceInfo deviceInfo)
        {
            try
            {
                DeviceInfo = deviceInfo;

                Connection.Update(deviceInfo);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> DeleteDeviceAsync()
        {
            try
            {
                // Relies on the cached DeviceInfo; without a prior Get or Add it throws, and the
                // exception is logged and rethrown.
                Connection.Delete<DeviceInfo>(DeviceInfo.Id);

                DeviceInfo = null;

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<DeviceInfo> GetDeviceAsync()
        {
            try
            {
                DeviceInfo = Connection.Find<DeviceInfo>(1);

                if(DeviceInfo == null)
                {
                    DeviceInfo = new DeviceInfo();

                    // A new GUID string identifies this installation; after DeleteDeviceAsync, the
                    // next call generates a different one.
                    DeviceInfo.Info = Guid.NewGuid().ToString();

                    // Local time with two-digit day and month, a four-digit year and a 24-hour
                    // clock.
                    DeviceInfo.Timestamp = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

                    await AddDeviceAsync(DeviceInfo);
                }

                return await Task.FromResult(DeviceInfo);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }
    }
}
