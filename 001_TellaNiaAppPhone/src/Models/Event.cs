namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// A reminder, event or deadline with its date.
    /// </summary>
    public class Event
    {
        public int Id { get; set; }

        public string Titel { get; set; } = "";

        public string Kommentar { get; set; } = "";

        public string Datum { get; set; } = "";
    }
}
