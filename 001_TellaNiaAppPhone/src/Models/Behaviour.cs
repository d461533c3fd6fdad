using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// How a right is archived: the topic fields to fill when the permissions are classified.
    /// </summary>
    public class Behaviour
    {
        public int Count { get; set; }

        public List<Field> Fields { get; set; } = new List<Field>();
    }
}
