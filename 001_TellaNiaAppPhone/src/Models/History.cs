namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// One history entry of a workflow: the action taken, the new state and the comment.
    /// </summary>
    public class History
    {
        public int Id { get; set; }

        public int WorkflowId { get; set; }

        public string Datum { get; set; } = "";

        public string Bezeichnung { get; set; } = "";

        public string Statustext { get; set; } = "";

        public string Kommentar { get; set; } = "";
    }
}
