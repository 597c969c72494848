// Stand-in for the handheld vendor's ZPMobile library: the program's folder, and the LED and
// vibration motor, which this machine does not have (their state is only kept).
using System;

namespace ZPMobile
{
    public static class DefaultConfigurationSystem
    {
        /// <summary>
        /// The folder of the running program, without a trailing separator.
        /// </summary>
        public static string ApplicationDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        }
    }

    public class LED
    {
        public enum Status { OFF, ON, CYCLE }

        public void SetLedStatus(Status status)
        {
        }

        public void Vibrate(int ms)
        {
        }
    }
}
