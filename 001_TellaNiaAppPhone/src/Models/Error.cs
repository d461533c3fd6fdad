using System;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// An error with its code, as the server sends it or as the client makes it.
    /// </summary>
    public class Error
    {
        public int Code { get; set; }

        public string Message { get; set; } = "";

        public string StackTrace { get; set; } = "";

        public Error()
        {
        }

        public Error(int code)
        {
            Code = code;
        }

        public Error(int code, Exception e)
        {
            Code = code;
            Message = e.Message;
            StackTrace = e.StackTrace;
        }
    }
}
