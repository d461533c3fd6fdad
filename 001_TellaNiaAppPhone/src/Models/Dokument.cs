using SQLite;
using System.Collections.ObjectModel;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// A document, from the server or kept locally until it is uploaded.
    /// </summary>
    public class Dokument
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Bezeichnung { get; set; } = "";

        public string Extension { get; set; } = "";

        public string Datum { get; set; } = "";

        public string Path { get; set; } = "";

        /// <summary>
        /// Pages are stored in their own table and loaded by DocumentId.
        /// </summary>
        [Ignore]
        public ObservableCollection<Page> Pages { get; set; }
    }
}
