/*
 * Describes a kind of control unit and loads or saves a list of them as XML. XmlSerializer maps
 * the public settable properties to elements, except type, which becomes an attribute. The
 * read-only paths and the list label are derived from the numeric type and channel count, so they
 * are marked XmlIgnore and never stored. Saving asks the user for a target file through a dialog,
 * while loading always reads the fixed Global.PATH_STEUEREINHEIT file.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Threading;

namespace VelvoTra
{
    public class Steuereinheit
    {
        /// <summary>
        /// Backed by ushort, so each value fits the UInt16 type property that names image and
        /// description files.
        /// </summary>
        public enum STEUEREINHEIT_TYPE : ushort
        {
            CONTROLUNIT_TYPE_SIMPLY = 0x0000,
            CONTROLUNIT_TYPE_SIMPLY_CAN_10 = 0x0001,
            CONTROLUNIT_TYPE_SIMPLY_CAN_6 = 0x0002,
            CONTROLUNIT_TYPE_SIMPLY_CAN_6_10 = 0x7FF1,
            CONTROLUNIT_TYPE_SMS_DUMMY = 0x7FF2,
            CONTROLUNIT_TYPE_SIMPLY_CAN_10_ZENVOBEX = 0x8001
        };

        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances before it fills the
        /// properties.
        /// </summary>
        public Steuereinheit() { }
        /// <summary>
        /// The three collections are stored as passed, not copied, so later changes by the caller
        /// show up in this unit.
        /// </summary>
        public Steuereinheit(UInt16 type, string name, uint channelsCount, uint minAddress, uint maxAddress, ObservableCollection<UInt16> availableProtocols, ObservableCollection<UInt16> availableRfGeneralProtocols, ObservableCollection<UInt16> compatibleHandsender)
        {
            this.type = type;
            this.name = name;
            this.channelsCount = channelsCount;
            this.minAddress = minAddress;
            this.maxAddress = maxAddress;
            this.availableProtocols = availableProtocols;
            this.availableRfGeneralProtocols = availableRfGeneralProtocols;
            this.compatibleHandsender = compatibleHandsender;
        }



        /// <summary>
        /// Serialized as an XML attribute instead of a child element, and used as the file-name key
        /// for the derived paths below.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("type")]
        public UInt16 type { get; set; }
        public string name { get; set; }
        public uint channelsCount { get; set; }
        public uint minAddress { get; set; }
        public uint maxAddress { get; set; }
        [System.Xml.Serialization.XmlArrayItem("protocolId")]
        public ObservableCollection<UInt16> availableProtocols { get; set; }
        [System.Xml.Serialization.XmlArrayItem("rfGeneralProtocolId")]
        public ObservableCollection<UInt16> availableRfGeneralProtocols { get; set; }
        [System.Xml.Serialization.XmlArrayItem("handsenderType")]
        public ObservableCollection<UInt16> compatibleHandsender { get; set; }

        //Xml ignore is needed, because it "checks" the get and set functions.
        //Then the "instance" will be serialized.
        [System.Xml.Serialization.XmlIgnore]
        public string imagePathSmall { get { return Path.Combine(Global.PATH_STEUEREINHEIT_IMAGE, Convert.ToString(this.type, 16).PadLeft(4, '0') + "_small.png"); } }
        /// <summary>
        /// Same four-digit hex key as the small image; type 0x0001 gives "0001_medium.png".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string imagePathMedium { get { return Path.Combine(Global.PATH_STEUEREINHEIT_IMAGE, Convert.ToString(this.type, 16).PadLeft(4, '0') + "_medium.png"); } }
        [System.Xml.Serialization.XmlIgnore]
        public string imagePathFull { get { return Path.Combine(Global.PATH_STEUEREINHEIT_IMAGE, Convert.ToString(this.type, 16).PadLeft(4, '0') + "_full.png"); } }

        /// <summary>
        /// The culture suffix picks a translated page; with type 0x8001 and culture de-DE the name
        /// is "8001.de-DE.html".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string descriptionHtmlPath { get { return Path.Combine(Global.PATH_STEUEREINHEIT_DESCRIPTION, Convert.ToString(this.type, 16).PadLeft(4, '0') + "." + Thread.CurrentThread.CurrentCulture.Name + ".html"); } }

        /// <summary>
        /// Read-only UI label that is rebuilt from channelsCount on each read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string listDescriptionShort {
            get { 
                // With channelsCount 15 this is log2(16) = 4, giving "max. 4 / 15" plus the
                // localized word; if the resource lookup yields null, that word is left empty.
                return "max. " + Convert.ToString(Math.Log(this.channelsCount + 1, 2)) + " / " + Convert.ToString(this.channelsCount) + " " + Application.Current.Resources["text_channels"]?.ToString();
            } 
        }


        /// <summary>
        /// Writes only if the user confirms the dialog; cancelling leaves the list unsaved and
        /// returns silently.
        /// </summary>
        public static void serializeListToXML(ObservableCollection<Steuereinheit> steuereinheitList)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Global.PATH_XML_DATA_PROJECT;
            sfd.RestoreDirectory = true;
            sfd.FileName = Global.FILENAME_STEUEREINHEIT;
            sfd.DefaultExt = ".xml";
            sfd.Filter = "XML|*.xml";
            if (sfd.ShowDialog() == true)
            {
                // The serializer type and namespace must match those used in
                // deserializeListFromXML, or the saved file cannot be read back.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Steuereinheit>), Global.XML_NAMESPACE);
                using TextWriter textWriter = new StreamWriter(sfd.FileName);
                serializer.Serialize(textWriter, steuereinheitList);
                textWriter.Close();
            }
        }
        /// <summary>
        /// Reads the fixed project file rather than any file picked in serializeListToXML, and
        /// passes a missing file or malformed XML on to the caller as an exception.
        /// </summary>
        public static ObservableCollection<Steuereinheit> deserializeListFromXML()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Steuereinheit>), Global.XML_NAMESPACE);
                using TextReader textReader = new StreamReader(Global.PATH_STEUEREINHEIT);
                ObservableCollection<Steuereinheit> listSteuereinheit = (ObservableCollection<Steuereinheit>)serializer.Deserialize(textReader);
                textReader.Close();
                return listSteuereinheit;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
