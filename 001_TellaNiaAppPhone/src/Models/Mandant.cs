/*
 * Holds a tenant ID and an API key as strings, both empty by default.
 */
namespace TellaNia.App.Phone.Models
{
    public class Mandant
    {
        public string TenantId { get; set; } = "";

        public string ApiKey { get; set; } = "";
    }
}
