/*
 * Holds an integer Id and a Bezeichnung string that starts null.
 */
namespace TellaNia.App.Phone.Models
{
    public class WorkflowState
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}
