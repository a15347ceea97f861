/*
 * Describes one preset control unit by id, type code, IR and RF protocol ids and address, and
 * raises change notifications for the address. The full unit description is not stored:
 * steuereinheit looks it up by type in the main window's data archive on every access, and the
 * long title builds on that lookup. Only the plain ids and the address are serialized to XML.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;

namespace VelvoTra
{
    /// <summary>
    /// Preset control unit configuration (type, protocols and address)
    /// </summary>
    public class PresetSEConfig : INotifyPropertyChanged
    {
        #region Variables

        private uint addressInternal;

        // required to access the list of all control units
        private MainWindow mainWindow;

        public ushort id { get; set; }

        public ushort steuereinheitType { get; set; }

        [XmlIgnore]
        public Steuereinheit steuereinheit
        {
            get
            {
                // First throws InvalidOperationException when no unit in steuereinheitListAll has
                // this type. mainWindow is null if the application's main window was not a
                // MainWindow when this object was built. Both conditions must hold before this or
                // presetSEConfigTitle is read.
                return mainWindow.dataArchive.steuereinheitListAll.Where(se => se.type == steuereinheitType).First();
            }
        }

        [XmlIgnore]
        public string presetSEConfigTitle
        {
            get
            {
                // Calls the steuereinheit lookup, so it has the same preconditions;
                // presetSEConfigTitleShort does not. For example, id 3 gives "CU3: " followed by
                // the unit name.
                return "CU" + Convert.ToString(id) + ": " + steuereinheit.name;
            }
        }

        [XmlIgnore]
        public string presetSEConfigTitleShort
        {
            get
            {
                return "CU" + Convert.ToString(id);
            }
        }

        public ushort irProtocolId { get; set; }

        [XmlIgnore]
        public bool irInterface
        {
            get
            {
                // Protocol id 0 means the unit has no IR interface; any other id counts as
                // present.
                if (irProtocolId == 0)
                    return false;
                else
                    return true;
            }
        }

        public ushort rfProtocolId { get; set; }

        public ushort rfGeneralProtocolId { get; set; }

        [XmlIgnore]
        public bool rfInterface
        {
            get
            {
                // Only rfProtocolId decides this; rfGeneralProtocolId is not consulted.
                if (rfProtocolId == 0)
                    return false;
                else
                    return true;
            }
        }

        public uint address
        {
            get { return addressInternal; }
            set 
            {
                addressInternal = value;
                OnPropertyChanged("address");
                // addressString is built from the address, so its change is raised too.
                OnPropertyChanged("addressString");
            }
        }

        [XmlIgnore]
        public string addressString
        {
            get
            {
                return ((Application.Current.Resources["text_address"] as string) + ": " + Convert.ToString(address));
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Create PresetSEConfig 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="steuereinheitType"></param>
        /// <param name="irProtocolId"></param>
        /// <param name="rfProtocolId"></param>
        /// <param name="rfGeneralProtocolId"></param>
        /// <param name="address"></param>
        public PresetSEConfig(ushort id, ushort steuereinheitType, ushort irProtocolId, ushort rfProtocolId, ushort rfGeneralProtocolId, uint address)
        {
            this.id = id;
            this.steuereinheitType = steuereinheitType;
            this.irProtocolId = irProtocolId;
            this.rfProtocolId = rfProtocolId;
            this.rfGeneralProtocolId = rfGeneralProtocolId;
            this.address = address;
            // The main window reference is taken at construction, so an object created before a
            // MainWindow is the application's main window keeps null.
            this.mainWindow = (Application.Current.MainWindow as MainWindow);
        }

        public PresetSEConfig()
        {
            // Used for XML deserialization; it still captures the main window so the steuereinheit
            // lookup works.
            this.mainWindow = (Application.Current.MainWindow as MainWindow);
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
