/*
 * Finds one USB serial device by vendor and product ID, opens its COM port with fixed settings,
 * and closes the port when the device goes away. The constructor subscribes to attach and removal
 * events and makes a first connection attempt. Those events only arrive after initUsbHandling has
 * hooked the main window's message loop and registered it for device-change messages. Connection
 * state lives in usbDeviceConnected and is shown through a bindable status string, and the main
 * window is told of every change. send and receive pass data straight to the open port and show an
 * error box if the call fails.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;
using System.ComponentModel;
using USBClassLibrary;
using System.Windows.Forms;
using System.Windows.Interop;

namespace VelvoTra
{
    public class UsbSerCom : INotifyPropertyChanged
    {
        public const int       BD_RATE = 115200;
        public const byte      DATA_BITS = 8;
        public const StopBits  STOP_BITS = StopBits.One;
        /// <summary>
        /// SerialPort.ReadTimeout is in milliseconds, so a read with no data gives up after 30 ms.
        /// </summary>
        public const int       READ_TIMEOUT = 30;
        public const string    STANDARD_PORT = "COM16";
        public const int       RECEIVED_BYTES_THRESHOLD = 1;

        public const int      TIMER_INTERVAL = 5;

        /// <summary>
        /// 0x4000 is a receive buffer of 16384 bytes.
        /// </summary>
        public const int      READ_BUFFER_SIZE = 0x4000;

        // RENDANOR_NORVARIA_PG VID and PID
        public const ushort USB_VID_RENDANOR_NORVARIA_PG = 0x16D0;
        public const ushort USB_PID_RENDANOR_NORVARIA_PG = 0x0853;
        public const int USB_COMMUNICATION_RECEIVE_TIMEOUT_MS = 3000;
        /// <summary>
        /// GetUSBDevice fills this by ref on every query, and comConnect takes the port name from
        /// its COMPort.
        /// </summary>
        USBClass.DeviceProperties usbDeviceProperties;

        public SerialPort comPort;
        public DataHandler dataHandler;

        private string connectionStatusStringInternal;

        /// <summary>
        /// While this is true, attach events do not start a new connection attempt.
        /// </summary>
        private bool usbDeviceConnected {get; set;}
        
        private USBClass usbPort {get; set;}

        /// <summary>
        /// The values come from application resources, and "as string" gives null if a key is
        /// missing. Raising PropertyChanged lets bound UI refresh.
        /// </summary>
        public string connectionStatusString
        {
            get
            {
                return connectionStatusStringInternal;
            }
            set
            {
                connectionStatusStringInternal = value;
                OnPropertyChanged("connectionStatusString");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // A local copy means the handler cannot become null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        private ushort usbVid = USB_VID_RENDANOR_NORVARIA_PG;
        private ushort usbPid = USB_PID_RENDANOR_NORVARIA_PG;
        public UsbSerCom(DataHandler dataHandler)
            : base()
        {
            this.dataHandler = dataHandler;

            comPort = new SerialPort();

            // Create a new USBPort object
            usbPort = new USBClass();
            usbDeviceProperties = new USBClass.DeviceProperties();

            // register handlers for device attach and removal
            usbPort.USBDeviceAttached += new USBClass.USBDeviceEventHandler(usbDeviceAttached);
            usbPort.USBDeviceRemoved += new USBClass.USBDeviceEventHandler(usbDeviceRemoved);

            // Both outcomes call dataHandler.mainWindow, so that window must already be set on the
            // DataHandler passed in.
            usbTryDeviceConnect();
        }

        /// <summary>
        /// Call this once the main window has a native handle. Before that the handle is zero, no
        /// HwndSource exists for it, and the hook cannot be added.
        /// </summary>
        public void initUsbHandling() {
            // Window messages are passed to windowProcessing by a hook on the main window.

            // note: m.HWnd of WndProc is always 0! -> workaround: select window handle at this point
            IntPtr windowHandle = new WindowInteropHelper(this.dataHandler.mainWindow).Handle;
            HwndSource windowSource = HwndSource.FromHwnd(windowHandle);
            windowSource.AddHook(new HwndSourceHook(this.windowProcessing));

            // register for messages that indicate a USB device is connected or removed
            usbPort.RegisterForDeviceChange(true, windowHandle);
        }

        /// <summary>
        /// Reports 0 while the port is closed, so callers can poll without checking the connection
        /// first.
        /// </summary>
        public int BytesToRead
        {
            get
            {
                if (comPort.IsOpen)
                    return comPort.BytesToRead;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Fills buffer from index 0. A timeout, a closed port or any other exception shows an
        /// error box instead of reaching the caller.
        /// </summary>
        public void receive(Byte[] buffer, int length)
        {
            try
            {
                comPort.Read(buffer, 0, length);
            }
            catch (Exception)
            {
                Global.messageBoxErrorCode(Global.ERROR_SERIAL_PORT_COMMUNICATION_FAILED);
            }
        }

        /// <summary>
        /// Write failures are reported the same way as read failures and are not rethrown.
        /// </summary>
        public void send(Byte[] buffer, int length)
        {
            try
            {
                comPort.Write(buffer, 0, length);
            }
            catch (Exception)
            {
                Global.messageBoxErrorCode(Global.ERROR_SERIAL_PORT_COMMUNICATION_FAILED);
            }
        }

        private IntPtr windowProcessing(IntPtr hwnd, int msg, IntPtr wParam,
    IntPtr lParam, ref bool handled)
        {
            // Every window message is passed to the USB class, which handles WM_DEVICECHANGE.
            Message m = new Message() { HWnd = hwnd, Msg = msg, WParam = wParam, LParam = lParam };
            usbPort.ProcessWindowsMessage(ref m);

            // Leaving handled false and returning zero lets WPF go on processing every message as
            // usual.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns true only when the device is found and its port opens. Otherwise the state is
        /// reset to disconnected.
        /// </summary>
        private bool usbTryDeviceConnect()
        {
            //Call the shared (static) GetUSBDevice method to look for the device based on VID and PID
            if (USBClass.GetUSBDevice(usbVid, usbPid, ref usbDeviceProperties, true))
            {
                usbDeviceConnected = true;
                connectionStatusString = System.Windows.Application.Current.Resources["text_usbConnected"] as string;
                this.dataHandler.mainWindow.informUsbConnected();
                // A port that cannot be opened counts as disconnected, so the next attach tries
                // again.
                try
                {
                    this.comConnect(usbDeviceProperties.COMPort);
                }
                catch (Exception) {
                    usbDeviceDisconnect();
                    return false;
                }

                return true;
            }
            else
            {
                usbDeviceDisconnect();
                return false;
            }
        }

        /// <summary>
        /// State and UI are updated before the port is closed. Close errors are ignored, so the
        /// status is always set to disconnected.
        /// </summary>
        public void usbDeviceDisconnect()
        {
            usbDeviceConnected = false;
            connectionStatusString = System.Windows.Application.Current.Resources["text_usbDisconnected"] as string;
            this.dataHandler.mainWindow.informUsbDisconnected();
            try
            {
                this.comDisconnect();
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Fires for any USB device, and the flag stops a second open while already connected.
        /// </summary>
        private void usbDeviceAttached(object sender, USBClass.USBDeviceEventArgs e)
        {
            if (!usbDeviceConnected) {
                usbTryDeviceConnect();
            }
        }

        /// <summary>
        /// Fires for any removal, so the device is queried again. Pulling some other device leaves
        /// this connection open.
        /// </summary>
        private void usbDeviceRemoved(object sender, USBClass.USBDeviceEventArgs e)
        {
            if (!USBClass.GetUSBDevice(usbVid, usbPid, ref usbDeviceProperties, true)) {
                usbDeviceDisconnect();
            }
        }

        /// <summary>
        /// Does nothing if the port is already open. An open failure is rethrown to
        /// usbTryDeviceConnect, which marks the device disconnected.
        /// </summary>
        private void comConnect(string portName)
        {
            if (!comPort.IsOpen) {

                comPort.BaudRate = BD_RATE;
                comPort.DataBits = DATA_BITS;
                comPort.StopBits = STOP_BITS;
                comPort.PortName = portName;
                // Affects only ReadLine and WriteLine, not raw Read or Write.
                comPort.NewLine = "\r";
                comPort.ReceivedBytesThreshold = RECEIVED_BYTES_THRESHOLD;

                comPort.ReadTimeout = READ_TIMEOUT;
                comPort.ReadBufferSize = READ_BUFFER_SIZE;

                comPort.RtsEnable = false;
                comPort.DtrEnable = false;
                
                try
                {
                    comPort.Open();
                    // Drops any bytes queued before or during opening, so reads start from new
                    // data.
                    comPort.DiscardInBuffer();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Exceptions are rethrown to usbDeviceDisconnect, which ignores them.
        /// </summary>
        private void comDisconnect()
        {
            if (comPort.IsOpen)
            {
                try
                {
                    comPort.Close();
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
    }
}
