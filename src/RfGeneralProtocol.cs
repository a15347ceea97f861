/*
 * Describes each general radio protocol by id, the sensor types it works with and its
 * RfGeneralParameter settings, and saves or loads a whole list of them as XML. Saving asks the
 * user for a file through a dialog, while loading always reads the fixed path from Global. Both
 * use the same serializer type and namespace, so a saved file reads back only from that path.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using Microsoft.Win32;

namespace VelvoTra
{
    public class RfGeneralProtocol
    {
        // if changes in this list is done, changes in RfGeneralProtocolSelection.cs must be done
        public enum RFGENERALPROTOCOL_ID : ushort 
        {
            // TEMPLATE: rfGeneralHardware file RFPS1_868
            RFGENERALPROTOCOL_VERSION_ID_RFPS1_868 = 1,

            // TEMPLATE: rfGeneralHardware file RFPS1_915
            RFGENERALPROTOCOL_VERSION_ID_RFPS1_915 = 2,
        };


        public RfGeneralProtocol(ushort id, ObservableCollection<ushort> compatibleSensor, RfGeneralParameter rfGeneralParameter)
        {
            this.id = id;
            this.compatibleSensor = compatibleSensor;
            this.rfGeneralParameter = rfGeneralParameter;
        }


        public RfGeneralProtocol() 
        {
        }


        public static void serializeListToXML(ObservableCollection<RfGeneralProtocol> rfGeneralProtocolList)
        {
            // The dialog starts in the project data folder with the default file name and an .xml
            // filter; RestoreDirectory puts the working directory back after it closes.
            SaveFileDialog setPath = new SaveFileDialog();
            setPath.InitialDirectory = Global.PATH_XML_DATA_PROJECT;
            setPath.RestoreDirectory = true;
            setPath.FileName = Global.FILENAME_RF_GENERAL_PROTOCOL;
            setPath.DefaultExt = ".xml";
            setPath.Filter = "XML|*.xml";

            Nullable<bool> result = setPath.ShowDialog();

            // ShowDialog returns a nullable bool, and cancelling gives false, so nothing is
            // written.
            if (result == true)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<RfGeneralProtocol>), Global.XML_NAMESPACE);
                // The writer is closed even if Serialize throws.
                using TextWriter writer = new StreamWriter(setPath.FileName);
                serializer.Serialize(writer, rfGeneralProtocolList);
                writer.Close();
            }
        }


        public static ObservableCollection<RfGeneralProtocol> deserializeListFromXML()
        {
            try
            {
                // Errors from opening or parsing the file reach the caller, which in DataArchive
                // shows an error box.
                XmlSerializer deserializer = new XmlSerializer(typeof(ObservableCollection<RfGeneralProtocol>), Global.XML_NAMESPACE);
                using TextReader reader = new StreamReader(Global.PATH_RF_GENERAL_PROTOCOL);
                ObservableCollection<RfGeneralProtocol> output = (ObservableCollection<RfGeneralProtocol>)deserializer.Deserialize(reader);
                reader.Close();

                return output;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Stored as an XML attribute; values are expected to come from RFGENERALPROTOCOL_ID.
        /// </summary>
        [XmlAttribute("id")]
        public ushort id { get; set; }

        /// <summary>
        /// Each entry is written as a sensorType element inside the compatibleSensor element.
        /// </summary>
        [XmlArrayItem("sensorType")]
        public ObservableCollection<ushort> compatibleSensor { get; set; }

        public RfGeneralParameter rfGeneralParameter { get; set; }
    }
}
