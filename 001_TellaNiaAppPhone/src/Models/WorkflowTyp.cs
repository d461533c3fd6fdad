/*
 * Holds an integer Id and a Bezeichnung string, null by default.
 */
namespace TellaNia.App.Phone.Models
{
    public class WorkflowTyp
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }
    }
}
