// Stand-in for the data types of the managed Wi-Fi API (NativeWifi), written for this project.
// Only the members this project's code uses are present.
namespace NativeWifi
{
    public static class Wlan
    {
        /// <summary>
        /// Notification codes of the auto configuration module; only the one the code checks.
        /// </summary>
        public enum WlanNotificationCodeAcm
        {
            ConnectionComplete = 10,
        }

        /// <summary>
        /// Header of a WLAN notification.
        /// </summary>
        public struct WlanNotificationData
        {
            /// <summary>
            /// The notification's code; its name is compared by callers.
            /// </summary>
            public WlanNotificationCodeAcm NotificationCode { get; set; }
        }

        /// <summary>
        /// Details of a connection notification. Callers do not read any of them.
        /// </summary>
        public struct WlanConnectionNotificationData
        {
        }

        /// <summary>
        /// Attributes of the current connection.
        /// </summary>
        public struct WlanConnectionAttributes
        {
            /// <summary>
            /// Name of the profile (for this stand-in: the adapter's name).
            /// </summary>
            public string profileName;
        }
    }
}
