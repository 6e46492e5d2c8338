using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Rules for the proxy settings page. Each method returns null for a valid value, otherwise
    /// the message shown beside the field.
    /// </summary>
    public static class Validators
    {
        // A host name: dot-separated labels of letters, digits and inner hyphens.
        private static readonly Regex HostNameRegex =
            new Regex(@"^(?=.{1,253}$)([A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)(\.[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?)*$");

        private static readonly Regex IPv4Regex = new Regex(@"^\d{1,3}(\.\d{1,3}){3}$");

        public static string ValidateProxyHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
                return "Enter the proxy server address.";
            IPAddress address;
            // Four dotted numbers must form an IPv4 address; anything else must be a host name.
            if (IPv4Regex.IsMatch(host))
                return IPAddress.TryParse(host, out address) ? null : "The proxy server address is not a valid IP address.";
            return HostNameRegex.IsMatch(host) ? null : "The proxy server address is not a valid host name.";
        }

        public static string ValidateProxyPort(string port)
        {
            int number;
            if (string.IsNullOrWhiteSpace(port)
                || !int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out number)
                || number < 1 || number > 65535)
                return "The port must be a number from 1 to 65535.";
            return null;
        }

        public static string ValidateProxyUserName(string userName)
        {
            return string.IsNullOrWhiteSpace(userName) ? "Enter the user name for the proxy server." : null;
        }

        public static string ValidateProxyPassword(string password)
        {
            return string.IsNullOrEmpty(password) ? "Enter the password for the proxy server." : null;
        }
    }
}
