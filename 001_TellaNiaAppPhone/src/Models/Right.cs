/*
 * Model of one right with ID, type, name, comment, status and expiry values, plus a Behaviour
 * object created with it, so that member is not null by default.
 */
using System;

namespace TellaNia.App.Phone.Models
{
    public class Right
    {
        public int Id { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public int Status { get; set; }

        public int Expire { get; set; }

        public int ExpireAction { get; set; }

        public long A1 { get; set; }

        public long A2 { get; set; }

        public long A3 { get; set; }

        public long A4 { get; set; }

        public Behaviour Behaviour { get; set; } = new Behaviour();
    }
}
