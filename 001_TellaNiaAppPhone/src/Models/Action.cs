namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// A workflow action; posted with its workflow and the comment typed into the form.
    /// </summary>
    public class Action
    {
        public int Id { get; set; }

        public int WorkflowId { get; set; }

        public string Bezeichnung { get; set; } = "";

        public string Kommentar { get; set; } = "";
    }
}
