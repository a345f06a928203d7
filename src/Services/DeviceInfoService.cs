using Plugin.DeviceInfo;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Services
{
    /// <summary>
    /// Describes this device and app build for push registration and order placement.
    /// </summary>
    public class DeviceInfoService
    {
        static DeviceInfoService _instance;

        CustomerDeviceType _deviceType;
        string _versionName;
        bool _isTablet;

        public static DeviceInfoService Instance => _instance ?? (_instance = new DeviceInfoService());

        DeviceInfoService()
        {
        }

        public void Initialize(CustomerDeviceType deviceType, string versionName, bool isTablet)
        {
            _deviceType = deviceType;
            _versionName = versionName;
            _isTablet = isTablet;
        }

        /// <summary>
        /// e.g. "Android 14, app 2.3.1".
        /// </summary>
        public string GetPlatformInfo()
        {
            return $"{_deviceType} {CrossDeviceInfo.Current.Version}, app {_versionName}";
        }

        /// <summary>
        /// e.g. "Samsung SM-T510 (tablet), Linux 14, app 2.3.1".
        /// </summary>
        public string GetFullDeviceInfo()
        {
            var device = CrossDeviceInfo.Current;
            return $"{device.Manufacturer} {device.Model} ({(_isTablet ? "tablet" : "phone")}), {device.Platform} {device.Version}, app {_versionName}";
        }
    }
}
