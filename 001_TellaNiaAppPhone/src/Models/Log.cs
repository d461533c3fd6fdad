/*
 * Log entry row for SQLite, built from an exception, an Error or a plain message; each constructor
 * sets Type to match, and the timestamp is taken when the object is created.
 */
using SQLite;
using System;

namespace TellaNia.App.Phone.Models
{
    public class Log
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int Code { get; set; }

        public string Type { get; set; } = "";

        /// <summary>
        /// Local time at construction, not at insert.
        /// </summary>
        public string Timestamp { get; set; } = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

        public string Message { get; set; } = "";

        public string StackTrace { get; set; } = "";

        public Log()
        {
        }

        public Log(Exception exception)
        {
            // Code stays 0 for exceptions; only the Error constructor sets it.
            Type = "Exception";
            Message = exception.Message;
            StackTrace = exception.StackTrace;
        }

        public Log(Error e)
        {
            Type = "Error";
            Code = e.Code;
            Message = e.Message;
            StackTrace = e.StackTrace;
        }

        public Log(string message)
        {
            Type = "Message";
            Message = message;
        }
    }
}
