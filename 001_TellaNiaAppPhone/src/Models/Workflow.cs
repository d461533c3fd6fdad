/*
 * Model of one workflow with status, texts, a user, a document, a container, a thumbnail and a
 * list of actions; no member has a default, so Actions is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    public class Workflow
    {
        public int Id { get; set; }

        public int Status { get; set; }

        public string Statustext { get; set; }

        public string Titel { get; set; }

        public string Kommentar { get; set; }

        public string Datum { get; set; }

        public User User { get; set; }

        public Dokument Dokument { get; set; }

        public Container Container { get; set; }

        public byte[] Thumbnail { get; set; }

        public List<Action> Actions { get; set; }
    }
}
