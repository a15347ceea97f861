/*
 * Holds the device information and status text shown during programming and raises a change event
 * for each displayed string. It also exposes the current preset and the send and receive buffers
 * for USB packets and configurator telegrams as plain public fields.
 * getSoftHardWareVersionFromUInt16 turns a packed 16-bit version number into display text.
 */
using System;
using System.ComponentModel;

namespace VelvoTra
{
    /// <summary>
    /// Handles all programming information and operations
    /// </summary>
    public class Programmer : INotifyPropertyChanged
    {
        #region TelegramVariables

        private string programCurrentSenderTypeInternal;
        private string programCurrentSoftwareVersionInternal;
        private string programCurrentHardwareVersionInternal;
        private string programCurrentSerialNumberInternal;

        private string programStatusStringInternal;

        #endregion

        public string programCurrentSenderType
        {
            get { return programCurrentSenderTypeInternal; }
            set { programCurrentSenderTypeInternal = value; OnPropertyChanged("programCurrentSenderType"); }
        }

        public string programCurrentSoftwareVersion
        {
            get { return programCurrentSoftwareVersionInternal; }
            set { programCurrentSoftwareVersionInternal = value; OnPropertyChanged("programCurrentSoftwareVersion"); }
        }

        public string programCurrentHardwareVersion
        {
            get { return programCurrentHardwareVersionInternal; }
            set { programCurrentHardwareVersionInternal = value; OnPropertyChanged("programCurrentHardwareVersion"); }
        }

        public string programCurrentSerialNumber
        {
            get { return programCurrentSerialNumberInternal; }
            set { programCurrentSerialNumberInternal = value; OnPropertyChanged("programCurrentSerialNumber"); }
        }

        public string programStatusString
        {
            get { return programStatusStringInternal; }
            set { programStatusStringInternal = value; OnPropertyChanged("programStatusString"); }
        }

        /// <summary>
        /// These are plain fields, so assigning a new object to them raises no change notification
        /// for bindings.
        /// </summary>
        public Preset currentPreset;

        public UsbPacket sendUsbPacket = new UsbPacket();
        public UsbPacket receiveUsbPacket = new UsbPacket();

        public ConfiguratorTelegram sendIrTelegram = new ConfiguratorTelegram();
        public ConfiguratorTelegram receiveIrTelegram = new ConfiguratorTelegram();

        #region Functions
        
        public Programmer()
        {
            // Starts with the localized idle text. No subscriber can be attached inside the
            // constructor, so this raises no event.
            programStatusString = (System.Windows.Application.Current.Resources["text_programIdle"] as string);
        }

        #endregion

        #region ConfiguratorFunctions

        /// <summary>
        /// The high byte is the major part and the low byte the minor part, both in decimal. For
        /// example, 0x0102 gives "1.2" and 0x0A0F gives "10.15".
        /// </summary>
        public static string getSoftHardWareVersionFromUInt16(ushort data)
        {
            string firstValue;
            string secondValue;

            //Calculate Version and format in X.Y
            firstValue = Convert.ToString((data >> 8) & 0xFF);
            secondValue = Convert.ToString(data & 0xFF);

            return firstValue + "." + secondValue;
        }

        #endregion

        #region PropertyChange

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Same local-copy pattern as the other classes, so a handler removed between the check
            // and the call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
