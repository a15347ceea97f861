using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Fluent;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using System.Resources;
using System.Globalization;

namespace VelvoTra
{
    #region MainWindow class
    /// @brief Interaktionslogik für MainWindow.xaml
    public partial class MainWindow : RibbonWindow
    {
        #region properties
        /// <summary>
        /// Created in the constructor before any event handler can run; the handlers read it
        /// without null checks.
        /// </summary>
        public DataArchive dataArchive;
        public DataHandler dataHandler;
        #endregion

        #region constructor
        /**
         *  \brief Constructor of the MainWindow class. 
         * 
         *  This is the first work function of the programmer. 
         *  Important classes, GUI and XML things are initialised here.
         * 
         */
        public MainWindow()
        {
            // Named controls exist only after InitializeComponent, so all later steps must follow
            // it.
            InitializeComponent();

            // Must run before comboPreferencesLangugage.ItemsSource is set below, or the combo box
            // gets null.
            Preferences.initPreferencesOptions();

            // Deserialize preferences
            try
            {
                // On success Global.preferencesList holds at least the entries from the file. The
                // line after the catch block reads element [0], so an empty list throws there.
                Global.preferencesList = Preferences.deserializeListFromXML();
            }
            catch (Exception)
            {
                // After a failure Global.preferencesList keeps whatever value it had before this
                // call.
                Global.messageBoxErrorCode(Global.ERROR_DESERIALIZE_XML);
            }

            // Init language
            changeLanguage(Global.preferencesList[0].culture);

            // Init Classes
            dataArchive = new DataArchive();
            // DataHandler gets this window so it can call informUsbConnected and
            // informUsbDisconnected.
            dataHandler = new DataHandler(this);

            // Init GUI Elements
            listBoxPresetAllHome.ItemsSource = dataArchive.presetListAll;

            // Init Binding of status bar elements
            statusBarUsbItem.DataContext = dataHandler.usbSerCom;
            // Both status bar items bind to objects owned by dataHandler, so dataHandler must be
            // created first.
            statusBarProgramItem.DataContext = dataHandler.programmer;

            // Init Binding of Home sender info group
            groupHomeSenderInfo.DataContext = dataHandler.programmer;

            // Changing the selection alone does nothing; buttonPreferencesSave_Click reads it.
            comboPreferencesLangugage.ItemsSource = Preferences.cultureOptions;
        }
        #endregion

        #region MainField Home Events

        /**
         *  \brief Sets up the main grid in the Home tab and the preset buttons given from configuration.
         * 
         *  This event is called every time a preset configuration changed.
         * 
         *  \param sender listBoxPresetAllHome SelectionChanged event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void listBoxPresetAllHome_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast yields null for a non-Preset item or a cleared selection, which leaves
            // the panels empty.
            Preset preset = listBoxPresetAllHome.SelectedItem as Preset;
            gridHomeRight.DataContext = preset;

            // Clear all presetButtonControls panels and put them together again according to the selected preset configuration
            presetSEControlStackPanel.Children.Clear();
            presetButtonControlStackPanel1.Children.Clear();
            presetButtonControlStackPanel2.Children.Clear();
            presetButtonControlStackPanel3.Children.Clear();

            if (preset == null)
                return;

            // Controls are rebuilt from scratch on every selection, so earlier controls and their
            // bindings are dropped with Children.Clear.
            foreach (PresetSEConfig presetSEConfig in preset.presetSEConfigList)
            {
                PresetSEControl presetSEControl = new PresetSEControl();
                presetSEControl.DataContext = presetSEConfig;

                presetSEControlStackPanel.Children.Add(presetSEControl);
            }

            // Wait until layout is loaded until every is fine the values of PresetSEControls are readable
            UpdateLayout();

            // Two steps need the SE controls in place first: the layout pass before this line, and
            // the combo boxes below, which select items from presetSEConfigList.
            Handsender selectedHandsender = preset.handsender;
            uint buttonCount = selectedHandsender.buttonCount;
            foreach (PresetButtonConfig buttonConfig in preset.presetButtonConfigList)
            {
                //Create a PresetButtonControl for every button and put it the the given DataContext
                PresetButtonControl presetButtonControl = new PresetButtonControl();
                presetButtonControl.DataContext = buttonConfig;

                //Set PresetSEConfigList as ItemSource for Comboboxes
                presetButtonControl.comboPresetSEConfigIr.ItemsSource = preset.presetSEConfigList;
                //Disable or select the corresponding button if no ir interface is given
                if (selectedHandsender.irInterface)
                {
                    // First throws InvalidOperationException if no SE config has the stored IR id.
                    // Every button therefore needs a matching id when the transmitter has IR.
                    buttonConfig.selectedPresetSeConfigIr = preset.presetSEConfigList.First(seConfig => seConfig.id == buttonConfig.presetSEConfigIdIr); //Set selected
                }
                else
                {
                    presetButtonControl.stackPanelIr.IsEnabled = false;
                    // Linking needs both IR and RF. If either interface is missing, the IR branch
                    // or the RF branch below disables it.
                    presetButtonControl.stackPanelLinking.IsEnabled = false; //Gekoppelt hat immer nur dort sinn, wo IR und RF vorhanden sind
                }

                //Set PresetSEConfigList as ItemSource for Comboboxes
                presetButtonControl.comboPresetSEConfigRf.ItemsSource = preset.presetSEConfigList;
                //Disable or select the corresponding button if no rf interface is given
                if (selectedHandsender.rfInterface)
                {
                    // Same rule as for IR: the stored RF id must exist in presetSEConfigList, or
                    // First throws.
                    buttonConfig.selectedPresetSeConfigRf = preset.presetSEConfigList.First(seConfig => seConfig.id == buttonConfig.presetSEConfigIdRf); //Set selected
                }
                else
                {
                    presetButtonControl.stackPanelRf.IsEnabled = false;
                    presetButtonControl.stackPanelLinking.IsEnabled = false; //Gekoppelt hat immer nur dort sinn, wo IR und RF vorhanden sind
                }

                /*
                 * Puts the PresetButtonControls in one of the three stack panel:
                 * When the button count is <4 all buttons are below panel 1 (100% width)
                 * If it's >10 the buttons will be distributed over 3 sections: 33% width each (30% width each)
                 * Otherwise there will be only 2 columns (50% width each)
                 */
                if (buttonCount < 4)
                {
                    // Layout example: 3 buttons go into panel 1. With 12 buttons, numbers 1, 4, 7,
                    // 10 go to panel 1, numbers 2, 5, 8, 11 to panel 2, and numbers 3, 6, 9, 12 to
                    // panel 3. With 6 buttons, odd numbers go to panel 1 and even numbers to panel
                    // 2.
                    presetButtonControlStackPanel1.Children.Add(presetButtonControl);
                }
                else if (buttonCount > 10)
                {
                    // Placement depends on buttonNumber, not on list order. Numbering that starts
                    // at 1 fills panel 1 first.
                    if (buttonConfig.buttonNumber % 3 == 1)
                        presetButtonControlStackPanel1.Children.Add(presetButtonControl);
                    else if (buttonConfig.buttonNumber % 3 == 2)
                        presetButtonControlStackPanel2.Children.Add(presetButtonControl);
                    else
                        presetButtonControlStackPanel3.Children.Add(presetButtonControl);
                }
                else
                {
                    if (buttonConfig.buttonNumber % 2 != 0)
                        presetButtonControlStackPanel1.Children.Add(presetButtonControl);
                    else
                        presetButtonControlStackPanel2.Children.Add(presetButtonControl);
                }
            }
        }

        /**
         *  \brief Button event which programms the handsender using the given DataArchive.presetListAll selection. 
         * 
         *  Uses the DataHandler.communicationWorker as backgroundworker to program the handsender.
         * 
         *  \param sender buttonProgramHandsender Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonProgramHandsender_Click(object sender, RoutedEventArgs e)
        {
            // Without a chosen preset there is nothing to work with.
            if (listBoxPresetAllHome.SelectedIndex < 0)
                return;

            // All three buttons are disabled before the start. communicationWorker.RunWorkerAsync
            // throws while the worker is busy, and the buttons share one worker.
            buttonGetHandsenderInfo.IsEnabled = false;
            buttonGetHandsenderProtocol.IsEnabled = false;
            buttonProgramHandsender.IsEnabled = false;

            List<Object> arguments = new List<object>();
            arguments.Add(DataHandler.enum_communicationWorkerTask.CWTASK_PROGRAM);
            // The list and the combo box share one source, so the indices match.
            arguments.Add(dataArchive.presetListAll[listBoxPresetAllHome.SelectedIndex]);

            // The worker receives [task, preset] in this order. The task enum must come first.
            dataHandler.communicationWorker.RunWorkerAsync(arguments);
        }

        /**
         *  \brief Button event which gets the protocol of the programmed handsender.
         * 
         *  Uses the DataHandler.communicationWorker as backgroundworker to read the protocol.
         * 
         *  \param sender buttonGetHandsenderProtocol Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonGetHandsenderProtocol_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxPresetAllHome.SelectedIndex < 0)
                return;

            // Same guard as in buttonProgramHandsender_Click: one shared worker, so all three
            // buttons are disabled.
            buttonGetHandsenderInfo.IsEnabled = false;
            buttonGetHandsenderProtocol.IsEnabled = false;
            buttonProgramHandsender.IsEnabled = false;

            List<Object> arguments = new List<object>();
            arguments.Add(DataHandler.enum_communicationWorkerTask.CWTASK_GET_HANDSENDER_PROTOCOL);
            arguments.Add(dataArchive.presetListAll[listBoxPresetAllHome.SelectedIndex]);

            dataHandler.communicationWorker.RunWorkerAsync(arguments);
        }

        /**
         *  \brief Button event which gets some infos about the programmed handsender.
         * 
         *  Uses the DataHandler.communicationWorker as backgroundworker to read the infos.
         * 
         *  \param sender buttonGetHandsenderInfo Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonGetHandsenderInfo_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxPresetAllHome.SelectedIndex < 0)
                return;

            // Same guard as in buttonProgramHandsender_Click: one shared worker, so all three
            // buttons are disabled.
            buttonGetHandsenderInfo.IsEnabled = false;
            buttonGetHandsenderProtocol.IsEnabled = false;
            buttonProgramHandsender.IsEnabled = false;

            List<Object> arguments = new List<object>();
            arguments.Add(DataHandler.enum_communicationWorkerTask.CWTASK_GET_HANDSENDER_INFO);
            arguments.Add(dataArchive.presetListAll[listBoxPresetAllHome.SelectedIndex]);

            dataHandler.communicationWorker.RunWorkerAsync(arguments);
        }
        #endregion

        #region MainField Preset Events

        /**
         *  \brief Button event for loading a preset configuration file. 
         * 
         *  \param sender buttonLoadPresetXml Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonLoadPresetXml_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region MainField Test Events

        /**
         *  \brief Informs the class about the connected usb device.
         * 
         *  Is called if the usb device got connected. Needs to be declared public because it is also
         *  called from another class.
         * 
         */
        public void informUsbConnected()
        {
            // Called from another class. This is the only shown place that re-enables the three
            // buttons.
            buttonGetHandsenderInfo.IsEnabled = true;
            buttonGetHandsenderProtocol.IsEnabled = true;
            buttonProgramHandsender.IsEnabled = true;
        }

        /**
         *  \brief Informs the class about the disconnected usb device.
         * 
         *  Is called if the usb device got disconnected. Needs to be declared public because it is also
         *  called from another class.
         * 
         */
        public void informUsbDisconnected()
        {
            // Called from another class. It disables the same buttons as the click handlers, so no
            // task can start without a device.
            buttonGetHandsenderInfo.IsEnabled = false;
            buttonGetHandsenderProtocol.IsEnabled = false;
            buttonProgramHandsender.IsEnabled = false;
        }


        /**
         *  \brief Is called if the selected listBox item changed
         * 
         */
        private void listBoxSteuereinheitAll_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /**
         *  \brief Is called if the selected listBox item changed
         * 
         */
        private void listBoxHandsenderAll_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


        }

        /**
         *  \brief buttonTest click event
         * 
         */
        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {
        }

        /**
         *  \brief buttonTestXmlHandsender click event as workaround.
         * 
         *  Nutzung: Hardware Generieren, die in Maske eingelesen wird.
         * 
         */
        private void buttonTestXmlHandsender_Click(object sender, RoutedEventArgs e)
        {
            // Generate Handsenders and save it to xml file
            ObservableCollection<Handsender> newHandsenderList = Generator.generateHandsenderList();
            // Overwrites the handsender data file with generated content.
            Handsender.serializeListToXML(newHandsenderList);
        }

        /**
         *  \brief buttonTestXmlSteuereinheit click event as workaround.
         * 
         *  Nutzung: Hardware Generieren, die in Maske eingelesen wird.
         * 
         */
        private void buttonTestXmlSteuereinheit_Click(object sender, RoutedEventArgs e)
        {
            // Generate Steuereinheit and save it to xml file
            ObservableCollection<Steuereinheit> newSteuereinheitList = Generator.generateSteuereinheitList();
            // Overwrites the Steuereinheit data file with generated content.
            Steuereinheit.serializeListToXML(newSteuereinheitList);
        }

        /**
         *  \brief buttonTestXmlProtocol click event as workaround.
         * 
         *  Nutzung: Protokoll Generieren.
         * 
         */
        private void buttonTestXmlProtocol_Click(object sender, RoutedEventArgs e)
        {
            // Generate Protocol and save it to xml file
            ObservableCollection<Protocol> newProtocolList = Generator.generateProtocolList();
            // Overwrites the protocol data file with generated content.
            Protocol.serializeListToXML(newProtocolList);
        }

        /**
         *  \brief buttonTestXmlRfGeneralProtocol click event as workaround.
         * 
         *  Nutzung: Protokoll Generieren.
         * 
         */
        private void buttonTestXmlRfGeneralProtocol_Click(object sender, RoutedEventArgs e)
        {
            // Generate Protocol and save it to xml file
            ObservableCollection<RfGeneralProtocol> newRfGeneralProtocolList = Generator.generateRfGeneralProtocolList();
            // Overwrites the RF general protocol data file with generated content.
            RfGeneralProtocol.serializeListToXML(newRfGeneralProtocolList);
        }
        /**
         *  \brief buttonTestXmlPreset click event as workaround.
         * 
         *  Nutzung: Preset Generieren, die in Maske eingelesen wird.
         * 
         */
        private void buttonTestXmlPreset_Click(object sender, RoutedEventArgs e)
        {
            // Generate Preset and save it to xml file
            ObservableCollection<Preset> newPresetList = Generator.generatePresetList();
            // Overwrites the preset data file with generated content.
            Preset.serializeListToXML(newPresetList);
        }
        /**
         *  \brief buttonTestXmlPreferences click event as workaround.
         * 
         *  Nutzung: Preferences Generieren.
         * 
         */
        private void buttonTestXmlPreferences_Click(object sender, RoutedEventArgs e)
        {
            // Generate Preferences and save it to xml file
            ObservableCollection<Preferences> newPreferencesList = Generator.generatePreferencesList();
            // Replaces the preferences file with the generated list, including the saved language.
            Preferences.serializeListToXML(newPreferencesList);
        }
        #endregion

        #region Preferences Events

        /**
         *  \brief Button event which saves changed preferences to xml file.
         * 
         * 
         *  \param sender buttonPreferencesSave Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonPreferencesSave_Click(object sender, RoutedEventArgs e)
        {
            // Get selected language and save it; with none selected the current one stays
            Global.preferencesList[0].culture = (string)comboPreferencesLangugage.SelectedItem ?? Global.preferencesList[0].culture;
            // Only element [0] is edited. The new culture is applied by changeLanguage in the
            // constructor, which this handler does not call.
            Preferences.serializeListToXML(Global.preferencesList);

            // Resource lookups go through the currently merged culture dictionary; a missing key
            // yields null text.
            MessageBox.Show(Application.Current.Resources["ribbonBackstage_preferencesSaveWarning"] as string, Application.Current.Resources["ribbonBackstage_preferencesWarningHeader"] as string, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion

        #region Backstage Events Backstage

        /**
         *  \brief  Quits the programmer.
         * 
         * 
         *  \param sender buttonBackstageExit Click event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void buttonBackstageExit_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closed, whose handler disconnects the USB device.
            this.Close();
        }
        #endregion

        #region Ribbon Events

        /**
         *  \brief Is called if the selected tab in the ribbon menue changed.
         * 
         *  This event is used to determine which MainField Grid is
         *  supposed to be visible. All other are to be hidden.
         * 
         *  \param sender ribbon SelectedTabChanged event was triggered by.
         *  \param e RoutedEventArgs this event is given.
         * 
         */
        private void ribbon_SelectedTabChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the Home and Test grids are toggled. Hidden keeps their layout space in the
            // shared row.
            if (ribbon.SelectedTabItem == tabHome)
            {
                gridMainFieldHome.Visibility = Visibility.Visible;
                gridMainFieldTest.Visibility = Visibility.Hidden;
            }
            else if (ribbon.SelectedTabItem == tabTest)
            {
                gridMainFieldHome.Visibility = Visibility.Hidden;
                gridMainFieldTest.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region other events
        /// <summary>
        /// \brief Event which is called if the programmer application has loaded. 
        /// 
        /// This event starts the usb handling.
        /// 
        /// Called on application load.
        /// 
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // USB handling starts only after the window has loaded, so the callbacks that enable
            // buttons find the controls ready.
            dataHandler.usbSerCom.initUsbHandling();
        }

        /// <summary>
        /// \brief Event which is called if the programmer is closed. 
        /// This event handles the disconnection of a connected usb device.
        /// 
        /// Called on application closing.
        /// 
        /// </summary>
        private void MainWindow_Closing(object sender, EventArgs e)
        {
            // Wired to the Closed event despite the handler's name, so it runs after the window is
            // already closed.
            dataHandler.usbSerCom.usbDeviceDisconnect();
        }
        #endregion

        #region
        // Change the value of the culture.
        public void changeLanguage(string culture)
        {
            // The merged dictionaries are snapshotted into a list, so the collection can be
            // modified below without affecting the search.
            List<ResourceDictionary> listOfResources = new List<ResourceDictionary>();
            foreach (ResourceDictionary d in Application.Current.Resources.MergedDictionaries)
            {
                listOfResources.Add(d);
            }

            // Search for the specified culture.
            string requestedCulture = string.Format("Cultures/CultResource.{0}.xaml", culture);
            // Matches on the exact Source string. Another path form for the same file will not be
            // found.
            ResourceDictionary resourceDictionary = listOfResources.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);

            // If we have the requested resource, remove it from the list and place at the end.
            // Then this language will be our string table to use.
            if (resourceDictionary == null)
            {
                // If not, we will try to load the default resource, if it exits.
                requestedCulture = "Cultures/CultResource.xaml";
                // Falls back to the neutral dictionary "Cultures/CultResource.xaml" when no
                // dictionary exists for the culture.
                resourceDictionary = listOfResources.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
            }
            // If neither dictionary is found, the resources stay unchanged, but the thread culture
            // is still switched below.
            if (resourceDictionary != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                // For duplicate keys the last merged dictionary wins, so moving this dictionary to
                // the end makes its strings take effect.
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            // CreateSpecificCulture turns a neutral name into a specific culture, which
            // CurrentCulture needs for formatting. An unknown name throws
            // CultureNotFoundException.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);

            //Update GUI
            UpdateLayout();
        }
        #endregion

    }
    #endregion
}
