/*
 * Model with an integer ID and two text fields that default to empty strings.
 */
namespace TellaNia.App.Phone.Models
{
    public class Organisation
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; } = "";

        public string Nachname { get; set; } = "";
    }
}
