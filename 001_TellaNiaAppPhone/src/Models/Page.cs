/*
 * SQLite row for one page, linked to its document by DocumentId; IsImage starts true and the other
 * kind flags start false, and setting one flag does not clear another.
 */
using SQLite;

namespace TellaNia.App.Phone.Models
{
    public class Page
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int DocumentId { get; set; }

        public int Number { get; set; }

        public bool IsPdf { get; set; }

        public bool IsText { get; set; }

        public string Path { get; set; } = "";

        public bool IsImage { get; set; } = true;
    }
}
