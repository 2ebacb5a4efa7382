/*
 * Wraps a WMI Plug and Play device record, keeping its caption, device ID and the port name cut
 * out of the caption's last parentheses.
 */
using System.Management;

namespace PocketReaderDemo
{
    internal class ComInfo
    {
        public string Name { get; }
        public string Id { get; }
        public string Port { get; }
        private ManagementObject Device { get; }

        public ComInfo(ManagementObject obj)
        {
            Device = obj;
            Name = obj.GetPropertyValue("Caption").ToString();
            Id = obj.GetPropertyValue("DeviceID").ToString();
            var start = Name.LastIndexOf("(");
            // For "USB Serial Device (COM3)", start is 18, and Substring(19, 4) gives COM3.
            Port = Name.Substring(start + 1, Name.Length - (start + 2));
        }
    }
}
