/*
 * Model tied to a document by DocumentId, with text fields that default to empty strings;
 * Thumbnail starts null and HasFreeText starts false.
 */
namespace TellaNia.App.Phone.Models
{
    public class Stempel
    {
        public int Id { get; set; }

        public int DocumentId { get; set; }

        public string Path { get; set; } = "";

        public string Text { get; set; } = "";

        public string Position { get; set; } = "";

        public string FreeText { get; set; } = "";

        public string FullText { get; set; } = "";

        public byte[] Thumbnail { get; set; }

        public bool HasFreeText { get; set; }
    }
}
