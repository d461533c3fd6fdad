using SQLite;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// The app configuration from the QR code, with the token and the stored search filter.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Always row 1, also after the row was deleted and made again.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; } = 1;

        public string AppLink { get; set; } = "";

        public string AppKey { get; set; } = "";

        public string ApiKey { get; set; } = "";

        public int TenantID { get; set; }

        public string Token { get; set; } = "";

        public bool PinNecessary { get; set; }

        public int ContainerId { get; set; }

        public string ContainerText { get; set; } = "";

        public int MappeId { get; set; }

        public string MappeText { get; set; } = "";
    }
}
