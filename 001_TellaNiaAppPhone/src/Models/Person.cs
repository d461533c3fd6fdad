/*
 * Model with an integer ID and three text fields, all empty strings by default.
 */
namespace TellaNia.App.Phone.Models
{
    public class Person
    {
        public int Id { get; set; }

        public string Anrede { get; set; } = "";

        public string Vorname { get; set; } = "";

        public string Nachname { get; set; } = "";
    }
}
