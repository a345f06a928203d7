// Stand-in for the Plugin.DeviceInfo package (not served): facts about the device, read from this machine.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        /// <summary>
        /// Read from this machine's DMI files rather than from Android's build fields as in the
        /// plugin, falling back to the machine name.
        /// </summary>
        public string Model => Dmi("product_name") ?? Environment.MachineName;

        public string Manufacturer => Dmi("sys_vendor") ?? RuntimeInformation.OSDescription;

        public string Platform => OperatingSystem.IsLinux() ? "Linux" : OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : RuntimeInformation.OSDescription;

        public string Version => Environment.OSVersion.Version.ToString();

        static string Dmi(string name)
        {
            try
            {
                var value = File.ReadAllText(Path.Combine("/sys/class/dmi/id", name)).Trim();
                return value.Length > 0 ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
