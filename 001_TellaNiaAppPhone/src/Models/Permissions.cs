/*
 * A list of rights, empty by default, and a WebClassified flag kept as a public field.
 */
using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    public class Permissions
    {
        public List<Right> Rights { get; set; } = new List<Right>();
        public bool WebClassified = false;
    }
}
