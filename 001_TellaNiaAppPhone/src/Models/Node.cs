/*
 * Tree node: a group label, child nodes starting as an empty list, and an optional document.
 */
using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    public class Node
    {
        public string Group { get; set; }

        public List<Node> Nodes { get; set; } = new List<Node>();

        public Dokument Dokument { get; set; }
    }
}
