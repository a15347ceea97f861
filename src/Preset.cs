/*
 * Holds one preset (id, name, handsender type, two mode flags and the SE and button configuration
 * lists) and moves whole preset lists to and from XML with XmlSerializer. Both constructors
 * capture the application's main window, which the handsender property uses to look up the
 * matching handsender in the data archive. The image path properties turn the handsender type into
 * a four-digit lowercase hex file name, for example type 26 gives "001a_small.png". The flag
 * channelsBinaryModeGlobal is read from the first button config and written to every button
 * config.
 */
using Fluent;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace VelvoTra
{
    /**
     * This class contains all information of a preset. Class consists of serveral items like id or name
     */
    public class Preset : INotifyPropertyChanged
    {
        /**
         * Constructor to create instance of preset class
         */
        public Preset(ushort id, String name, ushort handsenderType, bool dualMode, bool channelsBinaryModeChangeAllowed, ObservableCollection<PresetSEConfig> presetSEConfigList, ObservableCollection<PresetButtonConfig> presetButtonConfigList)
        {
            // The collections are stored as references, not copies, so later changes the caller
            // makes to them show up in this preset.
            this.id = id;
            this.name = name;
            this.handsenderType = handsenderType;
            this.dualModePossible = dualMode;
            this.channelsBinaryModeChangeAllowed = channelsBinaryModeChangeAllowed;
            this.presetSEConfigList = presetSEConfigList;
            this.presetButtonConfigList = presetButtonConfigList;
            // The cast gives null if the main window is not a MainWindow, and handsender would
            // then throw. Application.Current must already exist when a preset is built.
            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create each preset while
        /// loading. The properties are filled from the XML afterwards, and the lists stay null
        /// until then.
        /// </summary>
        public Preset()
        {
            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        /*
         * Preset id's
         */
        public enum PRESET_ID : ushort
        {
            PRESET_ID_STANDARD_HS_MN_IRF_2_2CU_SY           =   1,
            PRESET_ID_STANDARD_HS_MN_IRF_4_2CU_SY           =   2,
            PRESET_ID_STANDARD_HS_MN_IRF_6_2CU_SY           =   3,
            PRESET_ID_STANDARD_HS_MN_IRF_10_2CU_SY          =   4,
            PRESET_ID_STANDARD_HS_MN_IRF_15_2CU_SY          =   5,
            PRESET_ID_STANDARD_HS_MN_IRF_SPB_2_2CU_SY       =   6,
            PRESET_ID_STANDARD_HS_MN_IRF_SPB_4_2CU_SY       =   7,
            PRESET_ID_STANDARD_HS_MN_IRF_SPB_6_2CU_SY       =   8,
            PRESET_ID_STANDARD_HS_MN_IRF_SPB_10_2CU_SY      =   9,
            PRESET_ID_STANDARD_HS_MN_IRF_SPB_15_2CU_SY      =   10,
            PRESET_ID_STANDARD_HS_MN_IR_CB_2_2CU_SY         =   11,
            PRESET_ID_STANDARD_HS_MN_IR_CB_4_2CU_SY         =   12,
            PRESET_ID_STANDARD_HS_MN_IR_CB_6_2CU_SY         =   13,
            PRESET_ID_STANDARD_HS_MN_IR_CB_10_2CU_SY        =   14,
            PRESET_ID_STANDARD_HS_MN_IR_CB_15_2CU_SY        =   15,
            PRESET_ID_STANDARD_HS_MN_IR_SPB_2_2CU_SY        =   16,
            PRESET_ID_STANDARD_HS_MN_IR_SPB_4_2CU_SY        =   17,
            PRESET_ID_STANDARD_HS_MN_IR_SPB_6_2CU_SY        =   18,
            PRESET_ID_STANDARD_HS_MN_IR_SPB_10_2CU_SY       =   19,
            PRESET_ID_STANDARD_HS_MN_IR_SPB_15_2CU_SY       =   20,
            PRESET_ID_STANDARD_HS_MN_IR_SMS_2               =   21,
            PRESET_ID_STANDARD_HS_MN_IR_SMS_4               =   22,
            PRESET_ID_STANDARD_HS_MN_IR_SMS_6               =   23,
            PRESET_ID_STANDARD_HS_MN_IR_SMS_10              =   24,
            PRESET_ID_STANDARD_HS_MN_IR_SMS_15              =   25,
            PRESET_ID_STANDARD_HS_MD_IRF_6_2CU_SY           =   26,
            PRESET_ID_STANDARD_HS_MD_IRF_10_2CU_SY          =   27,
            PRESET_ID_STANDARD_HS_MD_IRF_15_2CU_SY          =   28,
            PRESET_ID_STANDARD_HS_MD_IRF_SPB_6_2CU_SY       =   29,
            PRESET_ID_STANDARD_HS_MD_IRF_SPB_10_2CU_SY      =   30,
            PRESET_ID_STANDARD_HS_MD_IRF_SPB_15_2CU_SY      =   31,
            PRESET_ID_STANDARD_HS_MD_IR_CB_6_2CU_SY         =   32,
            PRESET_ID_STANDARD_HS_MD_IR_CB_10_2CU_SY        =   33,
            PRESET_ID_STANDARD_HS_MD_IR_CB_15_2CU_SY        =   34,
            PRESET_ID_STANDARD_HS_MD_IR_SPB_6_2CU_SY        =   35,
            PRESET_ID_STANDARD_HS_MD_IR_SPB_10_2CU_SY       =   36,
            PRESET_ID_STANDARD_HS_MD_IR_SPB_15_2CU_SY       =   37,
            PRESET_ID_STANDARD_HS_MD_RF_6_2CU_SY            =   38,
            PRESET_ID_STANDARD_HS_MD_RF_10_2CU_SY           =   39,
            PRESET_ID_STANDARD_HS_MD_RF_15_2CU_SY           =   40,
            PRESET_ID_STANDARD_HS_MD_IR_SMS_6               =   41,
            PRESET_ID_STANDARD_HS_MD_IR_SMS_10              =   42,
            PRESET_ID_STANDARD_HS_MD_IR_SMS_15              =   43,
            PRESET_ID_ZENVOBEX_MP_OLD_SIEMENS                  = 32769,
            PRESET_ID_ZENVOBEX_MP_IRS                          = 32770,
            PRESET_ID_ZENVOBEX_MP_IRS_922                      = 32771,
            PRESET_ID_NORVANIA_IRS                               = 32772,
            PRESET_ID_NORVANIA_IRS_922                           = 32773,
        }

        /// <summary>
        /// Private fields are not serialized, so the window reference never reaches the XML. It is
        /// set again by whichever constructor runs.
        /// </summary>
        private MainWindow mainWindow;

        [XmlAttribute("id")]
        public ushort id { get; set; }
        /// <summary>
        /// Without an XmlAttribute, this and the following public properties are written as child
        /// elements, while id is written as an attribute.
        /// </summary>
        public String name { get; set; }
        /// <summary>
        /// Serves as the key matched against Handsender.type and as the base of the image file
        /// names.
        /// </summary>
        public ushort handsenderType { get; set; }
        /// <summary>
        /// Filled from the constructor parameter dualMode.
        /// </summary>
        public bool dualModePossible { get; set; }
        public bool channelsBinaryModeChangeAllowed { get; set; }

        /**
         * Handsender given by property handsenderType
         */
        [XmlIgnore]
        public Handsender handsender
        {
            // Runs a new search on every access, with no caching. First throws
            // InvalidOperationException when no handsender in handsenderListAll has this type.
            get { return mainWindow.dataArchive.handsenderListAll.First(sender => sender.type == this.handsenderType); }
        }

        /// <summary>
        /// Each entry is written as a presetSEConfig element inside the list's element.
        /// </summary>
        [XmlArrayItem("presetSEConfig")]        
        public ObservableCollection<PresetSEConfig> presetSEConfigList { get; set; }

        /// <summary>
        /// Each entry is written as a presetButtonConfig element inside the list's element.
        /// </summary>
        [XmlArrayItem("presetButtonConfig")]      
        public ObservableCollection<PresetButtonConfig> presetButtonConfigList { get; set; }

        /**
         * Property used for showing handsender image in a small version
         */
        [XmlIgnore]
        public String imagePathSmall
        {
            //Convert handsender type to hex string, pad the left zeros until a four character string is created
            //Use this string for finding the corresponding image of that handsender
            get { return Path.Combine(Global.PATH_HANDSENDER_IMAGE, Convert.ToString(handsenderType, 16).PadLeft(4, '0') + "_small.png"); }
        }

        /**
         * Property used for showing handsender image in a medium version
         */
        [XmlIgnore]
        public String imagePathMedium
        {
            //Convert handsender type to hex string, pad the left zeros until a four character string is created
            //Use this string for finding the corresponding image of that handsender
            get { return Path.Combine(Global.PATH_HANDSENDER_IMAGE, Convert.ToString(handsenderType, 16).PadLeft(4, '0') + "_medium.png"); }
        }

        /**
         * Property used for showing handsender image in a full version
         */
        [XmlIgnore]
        public String imagePathFull
        {
            //Convert handsender type to hex string, pad the left zeros until a four character string is created
            //Use this string for finding the corresponding image of that handsender
            get { return Path.Combine(Global.PATH_HANDSENDER_IMAGE, Convert.ToString(handsenderType, 16).PadLeft(4, '0') + "_full.png"); }
        }

        /**
         * String to show information in list
         */
        [XmlIgnore]
        public String listDescriptionShort
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Not serialized, because it is derived entirely from presetButtonConfigList.
        /// </summary>
        [XmlIgnore]
        public bool channelsBinaryModeGlobal
        {
            // Only the IR flag of the first button config is read. An empty list makes
            // FirstOrDefault return null, and the member access then throws
            // NullReferenceException.
            get { return presetButtonConfigList.FirstOrDefault().binaryModeChannelIr; }
            set {
                    // The setter writes both the IR and RF flags on every config, so the getter
                    // gives the same answer whichever config comes first.
                    foreach (PresetButtonConfig pbc in this.presetButtonConfigList)
                    {
                        pbc.binaryModeChannelIr = value;
                        pbc.binaryModeChannelRf = value;
                    }

                  // The event is raised once after the loop, and only for this property.
                  OnPropertyChanged("channelsBinaryModeGlobal");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            // The delegate is copied into a local so that a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /**
         * Serialize preset list to XML file 
         */
        public static void serializeListToXML(ObservableCollection<Preset> presetList)
        {
            // Configure save file dialog box
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.InitialDirectory = Global.PATH_XML_DATA_PROJECT;
            // Puts the process's current directory back after the dialog closes, so later relative
            // paths are not affected by where the user browsed.
            dlg.RestoreDirectory = true;
            // This is only a suggested name. The user may save anywhere, but
            // deserializeListFromXML always reads Global.PATH_PRESET, so a file saved elsewhere is
            // not loaded.
            dlg.FileName = Global.FILENAME_PRESET;
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML|*.xml";

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save
            if (result == true)
            {
                // Uses the same root type and namespace as the loader, so that a saved file can be
                // read back.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Preset>), Global.XML_NAMESPACE);
                using TextWriter writer = new StreamWriter(dlg.FileName);
                // Runs only when the dialog returned true. A cancelled or closed dialog writes
                // nothing.
                serializer.Serialize(writer, presetList);
                writer.Close();
            }
        }        
        
        /**
         * Deserialize list of xml file 
         */
        public static ObservableCollection<Preset> deserializeListFromXML()
        {
            try
            {
                // Reads from the fixed path without showing a dialog.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Preset>), Global.XML_NAMESPACE);
                using TextReader reader = new StreamReader(Global.PATH_PRESET);
                // XmlSerializer creates each Preset through the parameterless constructor, so
                // every loaded item gets its mainWindow reference.
                ObservableCollection<Preset> presetList = (ObservableCollection<Preset>)serializer.Deserialize(reader);
                reader.Close();
                return presetList;
            }
            catch (Exception exception)
            {
                // Any failure, such as a missing file or malformed XML (reported by XmlSerializer
                // as InvalidOperationException), goes back to the caller, and no list is returned.
                throw exception;
            }
        }
    }
}
