/*
 * Describes handset types (type code, button count, IR and RF interface flags, compatible unit
 * codes) as XML-serializable records, together with an IR timing record and three sets of numeric
 * parameter ids. deserializeListFromXML reads a Handsender list from Global.PATH_HANDSENDER.
 * serializeListToXML writes one to a file picked in a save dialog, using the same root type and
 * Global.XML_NAMESPACE, so what one writes the other can read. The image paths and list text are
 * XmlIgnore getters, recomputed on each read from the stored type, buttonCount and interface
 * flags. Both data classes keep a public parameterless constructor because XmlSerializer needs one
 * to rebuild objects.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Controls;


namespace VelvoTra
{
    public class Handsender
    {
        /// <summary>
        /// Type codes stored as ushort. The values are not contiguous: 5 and 6 are unused, and a
        /// second block starts at 32769. Declaration order is not numeric order either, since 65535
        /// is listed before 32752 to 32757. Handsender.type holds the raw number rather than this
        /// enum, so a code read from XML need not match any member; cast it before comparing.
        /// </summary>
        public enum HANDSENDER_TYPE : ushort //Siehe DAOHandsender.h enum_global_senderTypes
        {
            GLOBAL_SENDER_TYPE_NONE = 0,                    //KEIN SENDER
            GLOBAL_SENDER_TYPE_HS_MN_IRF_4 = 1,             //HANDSENDER_MN_IRF_4 (Selectline)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_2 = 2,             //HANDSENDER_MN_IRF_2 (Siehe GLOBAL_SENDER_TYPE_HS_MN_IRF_10)
            GLOBAL_SENDER_TYPE_HS_MN_IR_CB_4 = 3,           //HANDSENDER_MN_IR_CB_4 (keine Vibration) (Siehe GLOBAL_SENDER_TYPE_HS_MN_IR_CB_4)
            GLOBAL_SENDER_TYPE_HS_MN_IR_CB_2 = 4,           //HANDSENDER_MN_IR_CB_2 (keine Vibration) (Siehe GLOBAL_SENDER_TYPE_HS_MN_IR_CB_10)
            GLOBAL_SENDER_TYPE_HS_MN_IR_CB_6 = 7,           //HANDSENDER_MN_IR_CB_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_6 = 8,             //HANDSENDER_MN_IRF_6 (New Selectline, CS-Mini 6/RF, CS-Mini 6/IRF, CK-Mini 6/RF, CK-Mini 6/IRF, CK-Mini 6/IRFP, CK-Mini 6/RFP)
            GLOBAL_SENDER_TYPE_HS_MN_922_IRF_6 = 9,         //HANDSENDER_MN_922_IRF_6 (CS-Mini 6/922MHZ, CK-Mini 6/922MHZ)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_10 = 10,           //HANDSENDER_MD_IRF_10 (Siehe GLOBAL_SENDER_TYPE_HS_MD_IRF_15)
            GLOBAL_SENDER_TYPE_HS_MD_922_IRF_10 = 11,       //HANDSENDER_MD_922_IRF_10 (Siehe GLOBAL_SENDER_TYPE_HS_MD_922_IRF_15)
            GLOBAL_SENDER_TYPE_HS_MN_IR_CB_10 = 12,         //HANDSENDER_MN_IR_CB_10     (Vibration)     (Siehe GLOBAL_SENDER_TYPE_HS_MN_IR_CB_15)  
            GLOBAL_SENDER_TYPE_HS_MN_IR_CB_15 = 13,         //HANDSENDER_MN_IR_CB_15     (Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_10 = 14,           //HANDSENDER_MN_IRF_10    (Siehe GLOBAL_SENDER_TYPE_HS_MN_IRF_15)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_15 = 15,           //HANDSENDER_MN_IRF_15
            GLOBAL_SENDER_TYPE_HS_MN_IR_SPB_2 = 16,         //HANDSENDER_MN_IR_SPB_2 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SPB_4 = 17,         //HANDSENDER_MN_IR_SPB_4 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SPB_6 = 18,         //HANDSENDER_MN_IR_SPB_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SPB_10 = 19,        //HANDSENDER_MN_IR_SPB_10 (keine Vibration) 
            GLOBAL_SENDER_TYPE_HS_MN_IR_SPB_15 = 20,        //HANDSENDER_MN_IR_SPB_15 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_6 = 21,            //HANDSENDER_MD_IRF_6
            GLOBAL_SENDER_TYPE_HS_MD_IRF_15 = 22,           //HANDSENDER_MD_IRF_15
            GLOBAL_SENDER_TYPE_HS_MD_IR_CB_6 = 23,          //HANDSENDER_MD_IR_CB_6    (Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_CB_10 = 24,         //HANDSENDER_MD_IR_CB_10   (Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_CB_15 = 25,         //HANDSENDER_MD_IR_CB_15   (Vibration) 
            GLOBAL_SENDER_TYPE_HS_MD_IR_SPB_6 = 26,         //HANDSENDER_MD_IR_SPB_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_SPB_10 = 27,        //HANDSENDER_MD_IR_SPB_10 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_SPB_15 = 28,        //HANDSENDER_MD_IR_SPB_15 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_RF_6 = 29,             //HANDSENDER_MD_RF_6
            GLOBAL_SENDER_TYPE_HS_MD_RF_10 = 30,            //HANDSENDER_MD_RF_10
            GLOBAL_SENDER_TYPE_HS_MD_RF_15 = 31,            //HANDSENDER_MD_RF_15         
            GLOBAL_SENDER_TYPE_HS_MN_IR_SMS_6 = 32,         //HANDSENDER_MN_IR_SMS_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SMS_4 = 33,         //HANDSENDER_MN_IR_SMS_4 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SMS_2 = 34,         //HANDSENDER_MN_IR_SMS_2 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SMS_10 = 35,        //HANDSENDER_MN_IR_SMS_10 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IR_SMS_15 = 36,        //HANDSENDER_MN_IR_SMS_15 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_SMS_6 = 37,         //HANDSENDER_MD_IR_SMS_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_SMS_10 = 38,        //HANDSENDER_MD_IR_SMS_10 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IR_SMS_15 = 39,        //HANDSENDER_MD_IR_SMS_15 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_SPB_6 = 40,        //HANDSENDER_MD_IRF_SPB_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_SPB_10 = 41,       //HANDSENDER_MD_IRF_SPB_10 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_SPB_15 = 42,      //HANDSENDER_MD_IRF_SPB_15 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_SPB_2 = 43,        //HANDSENDER_MN_IRF_SPB_2 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_SPB_4 = 44,        //HANDSENDER_MN_IRF_SPB_4 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_SPB_6 = 45,        //HANDSENDER_MN_IRF_SPB_6 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_SPB_10 = 46,       //HANDSENDER_MN_IRF_SPB_10 (keine Vibration)
            GLOBAL_SENDER_TYPE_HS_MN_IRF_SPB_15 = 47,       //HANDSENDER_MN_IRF_SPB_15 (keine Vibration)
            /// <summary>
            /// From here the codes have the top bit set: 32769 is 0x8001, so imagePathSmall and
            /// imagePathFull name its images 8001_small.png and 8001_full.png.
            /// </summary>
            GLOBAL_SENDER_TYPE_HS_MN_ZENVOBEX_IR_SIEMENS_2=32769,  //HANDSENDER_MN_ZENVOBEX_IR_SIEMENS_2
            GLOBAL_SENDER_TYPE_HS_MN_ZENVOBEX_IR_RF_6_OLD = 32770, //HANDSENDER_MN_ZENVOBEX_IR_RF_6 (Siehe GLOBAL_SENDER_TYPE_HS_MN_ZENVOBEX_IR_RF_6_)
            GLOBAL_SENDER_TYPE_HS_MN_MELVOVO_6 = 32771,          //HANDSENDER_MN_MELVOVO_6
            GLOBAL_SENDER_TYPE_HS_MD_LANROLIA_8 = 32772,           //HANDSENDER_MD_LANROLIA_8
            GLOBAL_SENDER_TYPE_HS_MN_ZENVOBEX_IR_IRS_2 = 32773,    //HANDSENDER_MN_ZENVOBEX_IR_IRS_2
            GLOBAL_SENDER_TYPE_HS_MN_ZENVOBEX_IR_RF_6 = 32774,     //HANDSENDER_MN_ZENVOBEX_IR_RF_6
            GLOBAL_SENDER_TYPE_HS_MN_OMER_6 = 32775,            //HANDSENDER_MN_OMER_6
            GLOBAL_SENDER_TYPE_HS_MN_922_ZENVOBEX_IR_RF_6 = 32776,  //HANDSENDER_MN_922_ZENVOBEX_IR_RF_6
            GLOBAL_SENDER_TYPE_HS_MD_922_LANROLIA_8 = 32777, //HANDSENDER_MD_922_LANROLIA_8
            GLOBAL_SENDER_TYPE_HS_MD_VALTARIO_IR_10 = 32778, //HANDSENDER_MD_VALTARIO_IR_10
            GLOBAL_SENDER_TYPE_HS_MN_EVLELIX_IR_SMS_6 = 32779, //HANDSENDER_MN_EVLELIX_IR_SMS_6
            GLOBAL_SENDER_TYPE_HS_MN_IR_JALSAVEL_MITERIA_4 = 32780, //HANDSENDER_MN_IR_JALSAVEL_MITERIA_4
            GLOBAL_SENDER_TYPE_HS_MN_NORVANIA_IRF_3 = 32781,         //HANDSENDER_MN_NORVANIA_IRF_3
            GLOBAL_SENDER_TYPE_HS_MN_922_NORVANIA_IRF_3 = 32782,     //HANDSENDER_MN_922_NORVANIA_IRF_3
            /// <summary>
            /// 65535 is the largest ushort, 0xFFFF, so its image names begin with ffff; the hex
            /// conversion yields lowercase letters.
            /// </summary>
            GLOBAL_SENDER_TYPE_TEST = 65535,                //Testsender mit Prozessorbezeichnung / Interface "Infrarot- und RF-Schnittstelle", Funktion "DEFAULT", Tasten "6"
            GLOBAL_SENDER_TYPE_HS_MN_IR_6_TEST = 32752,     //Testsender mit Prozessorbezeichnung / Interface "Infrarot-Schnittstelle", Funktion "DEFAULT", Tasten "6"
            GLOBAL_SENDER_TYPE_HS_MN_IR_RF_6_TEST = 32753,  //Testsender mit Prozessorbezeichnung / Interface "Infrarot- und RF-Schnittstelle", Funktion "DEFAULT", Tasten "6"
            GLOBAL_SENDER_TYPE_HS_MN_922_IR_RF_6_TEST = 32754, //Testsender mit Prozessorbezeichnung / Interface "Infrarot- und RF-Schnittstelle", Funktion "DEFAULT", Tasten "6", CENTER-BUTTON(ALLE KOMMANDOS)
            GLOBAL_SENDER_TYPE_HS_MN_IR_15_DEMO_WALL = 32755,  //DEMO-SENDER-WALL(VERWENDUNG NUR SYSTEM), KOMPATIBLE ZUR CGD = IR + RF BROADCAST, Interface "Infrarot-Schnittstelle" (FÜR FERNSEHER 15 KOMANDOS)
            GLOBAL_SENDER_TYPE_HS_MD_IR_15_DEMO_WALL = 32756,  //DEMO-SENDER-WALL(VERWENDUNG NUR SYSTEM), KOMPATIBLE ZUR CGD = IR + RF BROADCAST, Interface "Infrarot-Schnittstelle" (FÜR FERNSEHER 15 KOMANDOS)
            GLOBAL_SENDER_TYPE_HS_MD_IRF_CB_15_TEST = 32757,  //Testsender ProHandstation HS_MD_IRF_15 mit Vibrationfunktion
        }

        /// <summary>
        /// Written as an XML attribute named type on each Handsender element, while the other
        /// settable properties become child elements. The XmlIgnore getters below are not written.
        /// </summary>
        [XmlAttribute("type")]
        public UInt16 type { get; set; }
        public String name { get; set; }
        /// <summary>
        /// Appears as the leading number of listDescriptionShort: a value of 6 gives "6 " followed
        /// by the localized buttons word.
        /// </summary>
        public UInt32 buttonCount { get; set; }
        /// <summary>
        /// Together with irInterface this picks the second line of listDescriptionShort; when both
        /// are false that line stays empty.
        /// </summary>
        public Boolean rfInterface { get; set; }
        public Boolean irInterface { get; set; }
        /// <summary>
        /// Each entry is written as a steuereinheitType element. The parameterless constructor
        /// leaves this null. The six-argument constructor stores the passed collection itself, so
        /// the caller's later changes to it show up here.
        /// </summary>
        [XmlArrayItem("steuereinheitType")]
        public ObservableCollection<ushort> compatibleSteuereinheit { get; set; }

        /// <summary>
        /// Builds Data/Images/Handsender/&lt;type as 4-digit hex&gt;_small.png under the base
        /// directory. For type 8 the hex text "8" is padded to "0008", giving 0008_small.png; for
        /// 32778 the result is 800a_small.png. A ushort never needs more than four hex digits, so
        /// PadLeft never has to cut.
        /// </summary>
        [XmlIgnore]
        public String imagePathSmall { get { return Path.Combine(Global.PATH_HANDSENDER_IMAGE, Convert.ToString(type, 16).PadLeft(4, '0') + "_small.png"); } }
        /// <summary>
        /// Uses the same naming as imagePathSmall with a _full.png suffix, e.g. type 22 (hex 16)
        /// gives 0016_full.png.
        /// </summary>
        [XmlIgnore]
        public String imagePathFull { get { return Path.Combine(Global.PATH_HANDSENDER_IMAGE, Convert.ToString(type, 16).PadLeft(4, '0') + "_full.png"); } }
        /// <summary>
        /// Returns one fixed address that does not depend on type or any other property.
        /// </summary>
        [XmlIgnore]
        public String descriptionHtmlPath { get { return "https://galdavan.de/produkte/steuerung/steuerung-multitech/steuerung-multitech-sender/hs-mini/"; } }
        [XmlIgnore]
        public String listDescriptionShort
        {
            // Builds two lines: the button count with the localized buttons word, then a newline
            // and the localized interface text. The lookups go through the current WPF
            // application's resources, so Application.Current must exist. A null entry adds
            // nothing, because ?. yields null and string concatenation treats null as empty.
            get
            {
                String returnString = Convert.ToString(buttonCount) + " " + System.Windows.Application.Current.Resources["text_buttons"]?.ToString() + Environment.NewLine;
                // Both flags are tested first, so a handset with RF and IR shows only the combined
                // text and never a single-interface one.
                if (rfInterface && irInterface) returnString += System.Windows.Application.Current.Resources["text_infraredAndRf"]?.ToString();
                else if (rfInterface) returnString += System.Windows.Application.Current.Resources["text_rf"]?.ToString();
                else if (irInterface) returnString += System.Windows.Application.Current.Resources["text_infrared"]?.ToString();

                return returnString;
            }
        }

        /// <summary>
        /// XmlSerializer creates each Handsender through this constructor and then sets properties
        /// from the XML. Until then numbers are 0, flags are false, and name and
        /// compatibleSteuereinheit are null.
        /// </summary>
        public Handsender()
        {

        }

        /// <summary>
        /// Stores each argument in the matching property without checks, so a null name or
        /// collection is kept as given.
        /// </summary>
        public Handsender(UInt16 type, String name, UInt32 buttonCount, Boolean rfInterface, Boolean irInterface, ObservableCollection<ushort> compatibleSteuereinheit)
        {
            this.name = name;
            this.type = type;
            this.buttonCount = buttonCount;
            this.rfInterface = rfInterface;
            this.irInterface = irInterface;
            this.compatibleSteuereinheit = compatibleSteuereinheit;
        }

        /// <summary>
        /// Lets the user pick a target file and writes the whole list to it as XML. A cancelled
        /// dialog writes nothing.
        /// </summary>
        public static void serializeListToXML(ObservableCollection<Handsender> handsenderList)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            // The dialog starts in the project Data folder derived in Global, but
            // deserializeListFromXML reads from Global.PATH_HANDSENDER under the base directory. A
            // saved file is therefore only loaded once it sits at that path.
            dialog.InitialDirectory = Global.PATH_XML_DATA_PROJECT;
            // Puts the process current directory back after the dialog closes, so the user's
            // browsing does not change how relative paths resolve elsewhere.
            dialog.RestoreDirectory = true;
            dialog.FileName = Global.FILENAME_HANDSENDER;
            dialog.DefaultExt = ".xml";
            dialog.Filter = "XML|*.xml";

            var showDialog = dialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only true, meaning the user confirmed, goes on
            // to save; both false and null skip saving.
            if (showDialog == true)
            {
                // The root type and namespace must match those in deserializeListFromXML, or the
                // saved file will not load back.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Handsender>), Global.XML_NAMESPACE);
                // The writer is closed even if Serialize throws.
                using TextWriter writer = new StreamWriter(dialog.FileName);
                // StreamWriter replaces any existing content at the chosen path. A serialization
                // exception propagates to the caller.
                serializer.Serialize(writer, handsenderList);
                writer.Close();
            }
        }

        /// <summary>
        /// Loads the list from Global.PATH_HANDSENDER without a dialog. A missing file, malformed
        /// XML or a root element in another namespace raises an exception. The catch block throws
        /// it again, so it always reaches the caller.
        /// </summary>
        public static ObservableCollection<Handsender> deserializeListFromXML()
        {
            ObservableCollection<Handsender> list;
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(ObservableCollection<Handsender>), Global.XML_NAMESPACE);
                using TextReader textReader = new StreamReader(Global.PATH_HANDSENDER);
                list = (ObservableCollection<Handsender>)deserializer.Deserialize(textReader);
                textReader.Close();
                return list;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

    /// <summary>
    /// Holds IR transmission settings as plain properties. The long constructor assigns every
    /// property from the parameter of the same name. Arrays are stored as passed, without copying,
    /// and no lengths or ranges are checked here.
    /// </summary>
    public class IrParameter
    {
        public ushort protocolVersion { get; set; }
        public ushort ppmPulseDistanceOne { get; set; }
        public ushort ppmPulseDistanceZero { get; set; }
        public uint carrierPeriodNs { get; set; }
        public ushort carrierBitLength { get; set; }
        public ushort pulseLengthNs { get; set; }
        public ushort burstTime { get; set; }
        /// <summary>
        /// Each element of the array is written as a timeSpan element.
        /// </summary>
        [XmlArrayItem("timeSpan")]
        public ushort[] headerTimeSpans { get; set; }
        public byte headerNumberTimes { get; set; }
        public byte numberAddressBits { get; set; }
        /// <summary>
        /// The preamble, data and postamble arrays all use dataByte item names, so only the
        /// enclosing property element tells them apart in the XML.
        /// </summary>
        [XmlArrayItem("dataByte")]
        public byte[] preambleData { get; set; }
        public byte preambleNumberBits { get; set; }
        public ushort preambleFirstBitIndexAddress { get; set; }
        public byte preambleSecondTelegramPosition { get; set; }

        [XmlArrayItem("dataByte")]
        public byte[] data { get; set; }
        public byte dataNumberBits { get; set; }
        public ushort dataFirstBitIndexAddress { get; set; }
        public ushort dataTelegramNumber { get; set; }

        [XmlArrayItem("dataByte")]
        public byte[] postambleData { get; set; }
        public byte postambleNumberBits { get; set; }
        public ushort postambleFirstBitIndexAddress { get; set; }
        public byte postambleTelegramNumber { get; set; }

        public IrParameter(ushort protocolVersion, ushort ppmPulseDistanceOne, ushort ppmPulseDistanceZero, uint carrierPeriodNs, ushort carrierBitLength, ushort pulseLengthNs, ushort burstTime, ushort[] headerTimeSpans, byte headerNumberTimes, byte numberAddressBits, byte[] preambleData, byte preambleNumberBits, ushort preambleFirstBitIndexAddress, byte preambleSecondTelegramPosition, byte[] data, byte dataNumberBits, ushort dataFirstBitIndexAddress, ushort dataTelegramNumber, byte[] postambleData, byte postambleNumberBits, ushort postambleFirstBitIndexAddress, byte postambleTelegramNumber)
        {
            this.protocolVersion = protocolVersion;
            this.ppmPulseDistanceOne = ppmPulseDistanceOne;
            this.ppmPulseDistanceZero = ppmPulseDistanceZero;
            this.carrierPeriodNs = carrierPeriodNs;
            this.carrierBitLength = carrierBitLength;
            this.pulseLengthNs = pulseLengthNs;
            this.burstTime = burstTime;
            this.headerTimeSpans = headerTimeSpans;
            this.headerNumberTimes = headerNumberTimes;
            this.numberAddressBits = numberAddressBits;
            this.preambleData = preambleData;
            this.preambleNumberBits = preambleNumberBits;
            this.preambleFirstBitIndexAddress = preambleFirstBitIndexAddress;
            this.preambleSecondTelegramPosition = preambleSecondTelegramPosition;
            this.data = data;
            this.dataNumberBits = dataNumberBits;
            this.dataFirstBitIndexAddress = dataFirstBitIndexAddress;
            this.dataTelegramNumber = dataTelegramNumber;
            this.postambleData = postambleData;
            this.postambleNumberBits = postambleNumberBits;
            this.postambleFirstBitIndexAddress = postambleFirstBitIndexAddress;
            this.postambleTelegramNumber = postambleTelegramNumber;
        }

        /// <summary>
        /// XmlSerializer requires this constructor. It leaves every number at 0 and every array
        /// null until the XML fills them.
        /// </summary>
        public IrParameter()
        {
        }
    }

    /// <summary>
    /// Groups three byte-based id enums; the class itself holds no data.
    /// </summary>
    public class Parameter
    {
        public Parameter() { }

        /// <summary>
        /// Members take implicit values counting up from 0, so GLOPAID_serialNumber is 10.
        /// Inserting or reordering a member shifts every later value.
        /// </summary>
        public enum enum_global_parameterIds : byte
        {
            GLOPAID_progButton1, //0
            GLOPAID_progButton2,
            GLOPAID_progButtonMask,
            GLOPAID_progWithButtonKind, //3
            GLOPAID_simultanButtonCount,     
            GLOPAID_irSimultanLinkKind,
            GLOPAID_rfSimultanLinkKind,
            GLOPAID_senderType,    //7
            GLOPAID_softwareVersion,    //8
            GLOPAID_hardwareVersion,
            GLOPAID_serialNumber,
        };

        /// <summary>
        /// Numbering is implicit from 0: PROPAID_sendInterface is 0, the IR ids run from 1 to 28,
        /// and the RF ids from 29 (PROPAID_RF_burstTime) to 43
        /// (PROPAID_RF_postambleTelegramNumber). Adding an IR member would move every RF id up by
        /// one.
        /// </summary>
        public enum enum_protocol_parameterIds : byte
        {
            PROPAID_sendInterface,
                
            PROPAID_IR_protocolVersion,
            PROPAID_IR_ppmPulseDistanceOne,
            PROPAID_IR_ppmPulseDistanceZero,
            PROPAID_IR_carrierPeriodNs,
            PROPAID_IR_carrierBitLength,
            PROPAID_IR_pulseLengthNs,
            PROPAID_IR_burstTime,
            PROPAID_IR_headerTimeSpans1,
            PROPAID_IR_headerTimeSpans2,
            PROPAID_IR_headerTimeSpans3,
            PROPAID_IR_headerTimeSpans4,
            PROPAID_IR_headerNumberTimes,
            PROPAID_IR_numberAddressBits,
            PROPAID_IR_preambleData1,
            PROPAID_IR_preambleData2,
            PROPAID_IR_preambleNumberBits,
            PROPAID_IR_preambleFirstBitIndexAddress,
            PROPAID_IR_preambleSecondTelegramPosition,
            PROPAID_IR_data1,
            PROPAID_IR_data2,
            PROPAID_IR_dataNumberBits,
            PROPAID_IR_dataFirstBitIndexAddress,
            PROPAID_IR_dataTelegramNumber,
            PROPAID_IR_postambleData1,
            PROPAID_IR_postambleData2,
            PROPAID_IR_postambleNumberBits,
            PROPAID_IR_postambleFirstBitIndexAddress,
            PROPAID_IR_postambleTelegramNumber,

            PROPAID_RF_burstTime,
            PROPAID_RF_aesWeakMode,
            PROPAID_RF_numberAddressBits,
            PROPAID_RF_preambleData,
            PROPAID_RF_preambleNumberBytes,
            PROPAID_RF_preambleFirstBitIndexAddress,
            PROPAID_RF_preambleSecondTelegramPosition,
            PROPAID_RF_data,
            PROPAID_RF_dataNumberBytes,
            PROPAID_RF_dataFirstBitIndexAddress,
            PROPAID_RF_dataTelegramNumber,
            PROPAID_RF_postambleData,
            PROPAID_RF_postambleNumberBytes,
            PROPAID_RF_postambleFirstBitIndexAddress,
            PROPAID_RF_postambleTelegramNumber,
        };

        /// <summary>
        /// Sixteen members numbered 0 to 15, so RFGPAID_dataLengthVariable is 15. The four key ids
        /// are consecutive, 2 to 5.
        /// </summary>
        public enum enum_rfgeneral_parameterIds : byte
        {
            RFGPAID_protocolVersion,    
            RFGPAID_aesCounterValue,    
            RFGPAID_aesPrivateKey1,     
            RFGPAID_aesPrivateKey2,    
            RFGPAID_aesPrivateKey3,     
            RFGPAID_aesPrivateKey4,     
            RFGPAID_aesOn,              
            RFGPAID_carrierFrequency,   
            RFGPAID_modulation,         
            RFGPAID_outputPower,        
            RFGPAID_preambleLength,     
            RFGPAID_doubleSyncWord,    
            RFGPAID_syncWord,           
            RFGPAID_crc,                
            RFGPAID_datarate,           
            RFGPAID_dataLengthVariable
        };
    }
}
