/*
 * Pairs an integer Id with a Bezeichnung string that starts null.
 */
namespace TellaNia.App.Phone.Models
{
    public class WorkflowDesc
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}
