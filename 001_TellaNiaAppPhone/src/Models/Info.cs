using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// Server counts of this week, Monday first: documents opened and documents uploaded.
    /// </summary>
    public class Info
    {
        public List<int> documentsWeekley { get; set; } = new List<int>();

        public List<int> uploadsWeekley { get; set; } = new List<int>();
    }
}
