namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// A search text or a search hit; Type 1 is a container, 2 a folder.
    /// </summary>
    public class Item
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public string Text { get; set; } = "";
    }
}
