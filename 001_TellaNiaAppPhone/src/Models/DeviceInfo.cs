using SQLite;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// The identity of this device, stored as row 1 of the shared database file.
    /// </summary>
    public class DeviceInfo
    {
        [PrimaryKey]
        public int Id { get; set; } = 1;

        public string Info { get; set; } = "";

        public string Timestamp { get; set; } = "";
    }
}
