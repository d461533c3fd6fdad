/*
 * Holds what a login request sends. The LOGIN_APP_* constants are the values for Type, one for
 * each kind of login, and the other fields carry the secrets, device details and tenant list that
 * the chosen kind uses.
 */
using System.Collections.Generic;

namespace TellaNia.App.Phone.Models
{
    /// <summary>
    /// The login request; Type tells the server which kind of login is meant.
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// The values run from 1 to 6 in the order declared, and Type starts at 0, which matches
        /// none of them until it is set.
        /// </summary>
        public const int LOGIN_APP_ID_PWD = 1;
        public const int LOGIN_APP_PIN = 2;
        public const int LOGIN_APP_QRCODE = 3;
        public const int LOGIN_APP_QRCODE_FILE = 4;
        public const int LOGIN_APP_FINGERPRINT = 5;
        public const int LOGIN_APP_FACE = 6;

        public string Userid { get; set; } = "";

        public string Password { get; set; } = "";

        public string Pin { get; set; } = "";

        public string AppKey { get; set; } = "";

        public string MacAddress { get; set; } = "";

        public string IpAddress { get; set; } = "";

        public string DeviceInfo { get; set; } = "";

        public List<Mandant> Mandanten { get; set; } = new List<Mandant>();

        public int Type { get; set; }
    }
}
