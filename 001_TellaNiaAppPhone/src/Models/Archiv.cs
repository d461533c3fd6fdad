using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// What the server needs to archive an uploaded document: name, container, topics and folders.
    /// </summary>
    public class Archiv
    {
        public string Dateiname { get; set; } = "";

        public string Extension { get; set; } = "";

        public int ContainerId { get; set; }

        public List<string> Topics { get; set; } = new List<string>();

        public List<int> Folders { get; set; } = new List<int>();

        public int SelectedRight { get; set; }

        public bool MergeFiles { get; set; }

        public bool ConvertToPdf { get; set; }
    }
}
