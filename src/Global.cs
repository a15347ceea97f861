/*
 * Holds process-wide constants and helpers: data file paths derived from the application base
 * directory and from the per-user and machine-wide application data folders, numeric error codes,
 * and message-box helpers that show a code in hex and can end the application. The static fields
 * are computed once, when Global is first used.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Automation;
using System.ComponentModel.Design;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace VelvoTra
{
    class Global
    {
        /// <summary>
        /// Climbs three folder levels from the base directory and appends Data. For a base
        /// directory ending in a separator, such as C:\app\bin\Debug\, the first GetDirectoryName
        /// only drops that separator, so the result is C:\app\Data.
        /// </summary>
        public static string PATH_XML_DATA_PROJECT = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory))), "Data");
        /// <summary>
        /// messageBoxErrorCode shows these as four hex digits, e.g.
        /// ERROR_SERIAL_PORT_COMMUNICATION_FAILED appears as 0x0004.
        /// </summary>
        public const ushort ERROR_UNDEFINED                             = 0;  
        public const ushort ERROR_PARAMETER_TYPE                        = 1;
        public const ushort ERROR_NUMBER_OF_BITS_NOT_VALID              = 2;
        public const ushort ERROR_DESERIALIZE_XML                       = 3;
        public const ushort ERROR_SERIAL_PORT_COMMUNICATION_FAILED      = 4;

        /// <summary>
        /// Same three-level climb as PATH_XML_DATA_PROJECT without the Data suffix, so
        /// C:\app\bin\Debug\ gives C:\app.
        /// </summary>
        public static string PATH_APPLICATION = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)));
        /// <summary>
        /// PATH_ fields are full paths under Data beside the binaries. FILENAME_ fields are bare
        /// names without extension, used as suggested names in save dialogs, for example by
        /// Handsender.serializeListToXML.
        /// </summary>
        public static string PATH_HANDSENDER = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Handsender.xml");
        public static string FILENAME_HANDSENDER = "Handsender";
        public static string PATH_SENSOR = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Sensor.xml");
        public static string FILENAME_SENSOR = "Sensor";
        public static string PATH_STEUEREINHEIT = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Steuereinheit.xml");
        public static string FILENAME_STEUEREINHEIT = "Steuereinheit";
        public static string PATH_PROTOCOL = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Protocol.xml");
        public static string FILENAME_PROTOCOL = "Protocol";
        public static string PATH_RF_GENERAL_PROTOCOL = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "RfGeneralProtocol.xml");
        public static string FILENAME_RF_GENERAL_PROTOCOL = "RfGeneralProtocol";
        public static string PATH_PRESET = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Preset.xml");
        public static string FILENAME_PRESET = "Preset";

        /// <summary>
        /// Starts as null; nothing in this class fills it.
        /// </summary>
        public static ObservableCollection<Preferences> preferencesList;
        public static string FILENAME_PREFERENCES = "Preferences";
        /// <summary>
        /// Gives three locations for Preferences.xml: the per-user roaming application data folder,
        /// the machine-wide common one and the base directory. PATH_DIRECTORY_PREFERENCES is the
        /// folder of the per-user file.
        /// </summary>
        public static string PATH_PREFERENCES = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GaldaVan", "VelvoTra", "Preferences.xml");
        public static string PATH_DIRECTORY_PREFERENCES = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GaldaVan", "VelvoTra");
        public static string PATH_PREFERENCES_COMMON = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaldaVan", "VelvoTra", "Preferences.xml");
        public static string PATH_PREFERENCES_APPLICATION = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Preferences.xml");

        public static string PATH_HANDSENDER_IMAGE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Images", "Handsender");
        public static string PATH_STEUEREINHEIT_IMAGE = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Images", "Steuereinheit");

        public static string PATH_HANDSENDER_DESCRIPTION = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Descriptions", "Handsender");
        public static string PATH_STEUEREINHEIT_DESCRIPTION = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Descriptions", "Steuereinheit");

        public static string XML_NAMESPACE = "http://www.vendor.example/norvaria/xmlns/version-1-0-0";


  
        public static void messageBoxErrorCode()
        {
            messageBoxErrorCode(Global.ERROR_UNDEFINED);
        }

        /// <summary>
        /// MessageBox.Show blocks until the user closes it, so shutdown starts only after the
        /// message has been seen.
        /// </summary>
        public static void messageBoxErrorCodeShut()
        {
            messageBoxErrorCode(Global.ERROR_UNDEFINED);
            Application.Current.Shutdown();
        }

        public static void messageBoxErrorCodeShut(ushort code)
        {
            messageBoxErrorCode(code);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Text and caption come from application resources. An entry that is missing or not a
        /// string becomes null through as and adds nothing. ERROR_UNDEFINED shows as 0x0000.
        /// </summary>
        public static void messageBoxErrorCode(ushort code)
        {
            string message = (Application.Current.Resources["text_internalErrorOccurred"] as String) + Environment.NewLine
                    + (Application.Current.Resources["text_errorCode"] as String) + ": 0x" + Convert.ToString(code, 16).PadLeft(4, '0') + Environment.NewLine
                    + (Application.Current.Resources["text_contactManufacturer"] as String);
            System.Windows.MessageBox.Show(message, Application.Current.Resources["text_error"] as String, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
