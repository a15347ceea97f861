using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Collections.ObjectModel;
using System.Resources;

namespace VelvoTra
{
    #region Preferences class
    /// @brief Class which corresponds to the Preferences Tag in the Preferences XML-Root-Tag. 
    public class Preferences
    {
        #region properties

        // child nodes
        public string culture;
        /// <summary>
        /// Filled only by initPreferencesOptions, so it stays null until that has run; MainWindow
        /// calls it before binding the language combo box.
        /// </summary>
        public static ObservableCollection<string> cultureOptions { get; set; } // options for languages which the application supports
        #endregion

        #region constructors
        /**
         *  \brief Constructor of the Preferences class.
         * 
         *  \param culture culture aka (language)
         * 
         */
        public Preferences(string culture )
        {
            // Holds a culture name such as "de-DE". MainWindow.changeLanguage uses it to pick the
            // resource dictionary and to create a CultureInfo.
            this.culture = culture;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances while
        /// deserializing; removing this one breaks deserializeListFromXML.
        /// </summary>
        public Preferences()
        { }
        #endregion

        #region functions

        /**
         *  \brief Initializes the Preferences Options
         * 
         */
        public static void initPreferencesOptions()
        {

            // Each entry must match a resource file named "Cultures/CultResource.<culture>.xaml",
            // or changeLanguage falls back to the default dictionary.
            cultureOptions = new ObservableCollection<string>() { "de-DE", "en-US" };
        }
      
        /**
         *  \brief Serializes the Preferences list to an XML file. Path to XML file defined in Global.cs
         * 
         * 
         *  \param preferencesList List of Preferences
         * 
         */
        public static void serializeListToXML(ObservableCollection<Preferences> preferencesList)
        {
            // Serialize the XML from a list of preferences.
            //
            XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Preferences>), Global.XML_NAMESPACE);
            // StreamWriter creates or overwrites the file at this path, so each save replaces the
            // whole list.
            using TextWriter writer = new StreamWriter(Global.PATH_PREFERENCES);

            // Serialize using the TextWriter.
            serializer.Serialize(writer, preferencesList);
            writer.Close();
        }

        /**
         *  \brief Deserializes a Preferences list from an XML file. Path to XML file defined in Global.cs
         * 
         * 
         *  \returns List of Preferences
         * 
         */
        public static ObservableCollection<Preferences> deserializeListFromXML()
        {
            try
            {
                // Deserialize XML to a list of preferences.
                //
                XmlSerializer deserializer = new XmlSerializer(typeof(ObservableCollection<Preferences>), Global.XML_NAMESPACE);
                // On first run the per-user file is seeded from a copy. The common file takes
                // precedence over the one in the application folder.
                if (!File.Exists(Global.PATH_PREFERENCES))
                {
                    // Create directory if not exists
                    if (!Directory.Exists(Global.PATH_DIRECTORY_PREFERENCES))
                    {
                        // CreateDirectory is needed before File.Copy, which does not create
                        // missing folders.
                        Directory.CreateDirectory(Global.PATH_DIRECTORY_PREFERENCES);
                    }

                    // copy preferences from program folder
                    if (File.Exists(Global.PATH_PREFERENCES_COMMON))
                    {
                        File.Copy(Global.PATH_PREFERENCES_COMMON, Global.PATH_PREFERENCES, true);
                    }
                    else
                    {
                        // If neither the common nor the application file exists, File.Copy throws.
                        // The exception propagates to the caller, which MainWindow reports as
                        // error code 3.
                        File.Copy(Global.PATH_PREFERENCES_APPLICATION, Global.PATH_PREFERENCES, true);
                    }

                }

                using TextReader reader = new StreamReader(Global.PATH_PREFERENCES);
                // Returns whatever list the file holds, including an empty one. Callers index [0]
                // and so need at least one entry.
                ObservableCollection<Preferences> preferencesList = (ObservableCollection<Preferences>)deserializer.Deserialize(reader);
                reader.Close();
                return preferencesList;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller. A failure during directory creation, copying or
                // deserializing reaches the MainWindow constructor.
                throw ex;
            }
        }
        #endregion
    }
    #endregion
}
