/*
 * User model whose eight string fields, including the token, all default to empty strings, so none
 * is null unless set to null.
 */
namespace TellaNia.App.Phone.Models
{
    public class User
    {
        public string Vorname { get; set; } = "";

        public string Nachname { get; set; } = "";

        public string Userid { get; set; } = "";

        public string Token { get; set; } = "";

        public string Anrede { get; set; } = "";

        public string Email { get; set; } = "";

        public string Telefon { get; set; } = "";

        public string Fax { get; set; } = "";
    }
}
