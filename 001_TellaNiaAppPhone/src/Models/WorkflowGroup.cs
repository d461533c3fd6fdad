/*
 * Pairs an integer Id with a Bezeichnung string, null by default.
 */
namespace TellaNia.App.Phone.Models
{
    public class WorkflowGroup
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}
