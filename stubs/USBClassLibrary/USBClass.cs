// Stand-in for the USB Class Library, which no registry here serves. It holds only the members
// that UsbSerCom calls: it finds a device by VID and PID and its COM port through WMI
// (System.Management), registers a window for device-change messages, and raises
// USBDeviceAttached or USBDeviceRemoved from WM_DEVICECHANGE. It works on Windows only.
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace USBClassLibrary
{
    public class USBClass
    {
        public class DeviceProperties
        {
            public string COMPort;
        }

        public class USBDeviceEventArgs : EventArgs
        {
        }

        public delegate void USBDeviceEventHandler(object sender, USBDeviceEventArgs e);

        public event USBDeviceEventHandler USBDeviceAttached;
        public event USBDeviceEventHandler USBDeviceRemoved;

        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public char dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        private IntPtr notificationHandle = IntPtr.Zero;

        /// <summary>
        /// Looks for a present device whose id starts with USB\VID_vvvv&amp;PID_pppp. With getCOMPort
        /// it is found only once one of its functions names its port, as in "USB Serial Device
        /// (COM5)", and that port is stored in deviceProperties.
        /// </summary>
        public static bool GetUSBDevice(ushort vid, ushort pid, ref DeviceProperties deviceProperties, bool getCOMPort)
        {
            // WQL strings escape the backslash.
            string query = string.Format(@"SELECT Name FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB\\VID_{0:X4}&PID_{1:X4}%'", vid, pid);

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject device in searcher.Get())
                {
                    if (!getCOMPort)
                        return true;

                    Match port = Regex.Match(Convert.ToString(device["Name"]), @"\((COM\d+)\)");
                    if (port.Success)
                    {
                        deviceProperties.COMPort = port.Groups[1].Value;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Asks Windows to send WM_DEVICECHANGE for devices of every interface class to the window.
        /// </summary>
        public bool RegisterForDeviceChange(bool register, IntPtr windowHandle)
        {
            if (!register)
            {
                bool unregistered = UnregisterDeviceNotification(notificationHandle);
                notificationHandle = IntPtr.Zero;
                return unregistered;
            }

            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            notificationHandle = RegisterDeviceNotification(windowHandle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            return notificationHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Raises USBDeviceAttached or USBDeviceRemoved for a device interface that arrived or
        /// was removed; every other message is left alone.
        /// </summary>
        public void ProcessWindowsMessage(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE || m.LParam == IntPtr.Zero)
                return;

            // Every DEV_BROADCAST structure starts with its size and then its device type.
            if (Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
                return;

            int eventType = m.WParam.ToInt32();
            if (eventType == DBT_DEVICEARRIVAL && USBDeviceAttached != null)
                USBDeviceAttached(this, new USBDeviceEventArgs());
            else if (eventType == DBT_DEVICEREMOVECOMPLETE && USBDeviceRemoved != null)
                USBDeviceRemoved(this, new USBDeviceEventArgs());
        }
    }
}
