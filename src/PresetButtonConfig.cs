/*
 * Holds one preset button's settings for an IR and an RF channel and exposes them to WPF bindings
 * through change notifications. Each channel is stored as a raw value: in binary mode that value
 * is shown as it is, and otherwise it is treated as a one-hot mask and shown as the 1-based
 * position of its single set bit. While linkIrRfChannel is set, writing either raw channel also
 * rewrites the other through linkChannelOffset. Setters raise change events for the derived
 * properties that depend on them. The derived and object-valued properties are left out of XML
 * serialization, while the ids, flags and raw channels are kept.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Xml.Serialization;

namespace VelvoTra
{
    public class PresetButtonConfig : INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// The control unit chosen for each interface. These objects are not serialized;
        /// maxVisibleChannelIr and maxVisibleChannelRf read the unit's channel count from them.
        /// </summary>
        private PresetSEConfig selectedPresetSeConfigIrInternal;
        private PresetSEConfig selectedPresetSeConfigRfInternal;
        private bool irInterfaceInternal;
        private bool rfInterfaceInternal;

        /// <summary>
        /// Signed difference of RF minus IR, used while linkIrRfChannel is set. It is reset to 0
        /// whenever either binary mode is switched off.
        /// </summary>
        private int linkChannelOffsetInternal;

        /// <summary>
        /// When true, the raw channel is shown as a plain number; when false, it is a one-hot mask
        /// shown by bit position.
        /// </summary>
        private bool binaryModeChannelIrInternal;
        private bool binaryModeChannelRfInternal;

        // channel IR
        private uint channelInternalIr;

        // channel RF
        private uint channelInternalRf;

        public uint buttonNumber { get; set; }

        /// <summary>
        /// Suffix appended after the localized button word to build buttonName.
        /// </summary>
        public string buttonNameShort { get; set; }

        [XmlIgnore]
        public string buttonName
        {
            get
            {
                // If the text_button resource is missing or is not a string, the as cast yields
                // null and the concatenation treats it as empty, leaving a leading space.
                return ((Application.Current.Resources["text_button"] as string) + " " + buttonNameShort);
            }
        }

        /// <summary>
        /// Ids of the chosen control units, which are written to XML in place of the ignored
        /// selected objects.
        /// </summary>
        public ushort presetSEConfigIdIr { get; set; }

        public ushort presetSEConfigIdRf { get; set; }

        [XmlIgnore]
        public PresetSEConfig selectedPresetSeConfigIr
        {
            get { return selectedPresetSeConfigIrInternal; }
            // maxVisibleChannelIr depends on the selected unit's channel count, so its change is
            // raised too and bindings refresh.
            set { selectedPresetSeConfigIrInternal = value; OnPropertyChanged("selectedPresetSeConfigIr"); OnPropertyChanged("maxVisibleChannelIr"); }
        }

        [XmlIgnore]
        public PresetSEConfig selectedPresetSeConfigRf
        {
            get { return selectedPresetSeConfigRfInternal; }
            set { selectedPresetSeConfigRfInternal = value; OnPropertyChanged("selectedPresetSeConfigRf"); OnPropertyChanged("maxVisibleChannelRf"); }
        }

        [XmlIgnore]
        public uint maxVisibleChannelIr
        {
            get
            {
                // With no unit selected, no channels can be chosen, so the range collapses to 0.
                if (selectedPresetSeConfigIr == null)
                    return 0;

                // In binary mode every channel number up to channelsCount can be reached.
                // Otherwise only one-hot bits can, so the limit is the bit count: for example,
                // channelsCount 15 gives log2(16) = 4.
                if (binaryModeChannelIr == true)
                    return selectedPresetSeConfigIr.steuereinheit.channelsCount;
                else
                    return (uint)(Math.Log(selectedPresetSeConfigIr.steuereinheit.channelsCount + 1, 2));
            }
        }

        [XmlIgnore]
        public uint maxVisibleChannelRf
        {
            get
            {
                // Same rule as maxVisibleChannelIr, applied to the RF unit and the RF binary flag.
                if (selectedPresetSeConfigRf == null)
                    return 0;

                if (binaryModeChannelRf == true)
                    return selectedPresetSeConfigRf.steuereinheit.channelsCount;
                else
                    return (uint)(Math.Log(selectedPresetSeConfigRf.steuereinheit.channelsCount + 1, 2));
            }
        }

        public bool irInterface 
        { 
            get { return irInterfaceInternal; }
            set { irInterfaceInternal = value; OnPropertyChanged("irInterface"); }
        }

        public bool rfInterface 
        { 
            get { return rfInterfaceInternal; }
            set { rfInterfaceInternal = value; OnPropertyChanged("rfInterface"); }
        }

        public bool irTypeCarrier { get; set; }

        public bool dualMode { get; set; }

        /// <summary>
        /// When true, the channelIr and channelRf setters keep the other channel at IR plus
        /// linkChannelOffset. The check happens only at write time, so turning this on does not
        /// realign values that are already stored.
        /// </summary>
        public bool linkIrRfChannel { get; set; }

        public int linkChannelOffset
        {
            get { return linkChannelOffsetInternal; }
            set { linkChannelOffsetInternal = value; OnPropertyChanged("linkChannelOffset"); }
        }

        public bool binaryModeChannelIr
        {
            get { return binaryModeChannelIrInternal; }
            set
            { 
                binaryModeChannelIrInternal = value;
                // Leaving binary mode drops any link offset. The reset goes through the property,
                // so its change is raised as well.
                if(binaryModeChannelIrInternal == false)
                    linkChannelOffset = 0;
                OnPropertyChanged("binaryModeChannelIr");
                // Both the visible channel number and its maximum depend on the mode, so bindings
                // are told to re-read them.
                OnPropertyChanged("channelVisibleNumberIr");
                OnPropertyChanged("maxVisibleChannelIr");
            }
        }

        public bool binaryModeChannelRf
        {
            get { return binaryModeChannelRfInternal; }
            set 
            { 
                binaryModeChannelRfInternal = value;
                // Same reset as for IR, so switching either side out of binary mode clears the
                // shared offset.
                if (binaryModeChannelRfInternal == false)
                    linkChannelOffset = 0;
                OnPropertyChanged("binaryModeChannelRf");
                OnPropertyChanged("channelVisibleNumberRf");
                OnPropertyChanged("maxVisibleChannelRf");
            }
        }

        // use for buttonNumbers 0x80000000+
        public static uint DUAL_MODE_BUTTON_NUMBER_SECONDARY_OFFSET = 0x80000000;

        // channel IR
        public uint channelIr
        {
            get { return channelInternalIr; }
            set 
            {
                channelInternalIr = value;
                // While linked, RF = IR + offset, so IR 5 with offset -2 gives RF 3, and no lower
                // than 0. The backing field is written directly so the channelRf setter does not
                // push back.
                if (linkIrRfChannel == true)
                {
                    if (linkChannelOffset > 0)
                    {
                        // A positive offset is added to IR: IR 5 with offset 2 gives RF 7.
                        channelInternalRf = value + Convert.ToUInt32(linkChannelOffset);
                    }
                    else if (linkChannelOffset < 0)
                    {
                        channelInternalRf = value - Math.Min(value, Convert.ToUInt32(Math.Abs(linkChannelOffset)));
                    }
                    else
                        channelInternalRf = value;
                    // The RF backing field was written directly, so its visible-number change has
                    // to be raised here.
                    OnPropertyChanged("channelVisibleNumberRf");
                }
                OnPropertyChanged("channelVisibleNumberIr");
            }
        }

        [XmlIgnore]
        public uint channelVisibleNumberIr
        {
            get
            {
                if (binaryModeChannelIr == true)
                    return channelIr;
                else
                {
                    // In non-binary mode a mask such as 8 (bit 3) shows as 4, while 0, or a mask
                    // with several bits such as 6, shows as 0.
                    uint bitPosition = searchForBitPositionAndChannel(channelIr);
                    // In that case the getter also clears the stored raw channel to 0, without
                    // raising a notification and without touching a linked RF channel.
                    if (bitPosition == 0)
                        channelInternalIr = 0;
                    return bitPosition;
                }
            }
            set
            {
                // Binary mode writes the number straight through. Otherwise visible n becomes the
                // mask 2^(n-1), so 3 gives 4, and 0 stays 0. Either way the channelIr setter runs,
                // so linking to RF applies.
                if (binaryModeChannelIr == true)
                    channelIr = value;
                else
                {
                    if (value == 0)
                        channelIr = 0;
                    else                
                        channelIr = (uint)(Math.Pow(2, value - 1));
                }
                OnPropertyChanged("channelVisibleNumberIr");
            }
        }

        // channel RF
        public uint channelRf
        {
            get { return channelInternalRf; }
            set
            {
                channelInternalRf = value;
                // This is the inverse rule, IR = RF - offset, no lower than 0, so RF = IR + offset
                // holds whichever side is edited. RF 3 with offset -2 gives IR 5.
                if (linkIrRfChannel == true)
                {
                    if (linkChannelOffset > 0)
                    {
                        // The positive-offset inverse, clamped at 0: RF 1 with offset 3 gives IR
                        // 0.
                        channelInternalIr = value - Math.Min(value, Convert.ToUInt32(linkChannelOffset));
                    }
                    else if (linkChannelOffset < 0)
                    {
                        channelInternalIr = value + Convert.ToUInt32(Math.Abs(linkChannelOffset));
                    }
                    else
                        channelInternalIr = value;
                    OnPropertyChanged("channelVisibleNumberIr");
                }
                OnPropertyChanged("channelVisibleNumberRf");
            }
        }

        [XmlIgnore]
        public uint channelVisibleNumberRf
        {
            get
            {
                if (binaryModeChannelRf == true)
                    return channelRf;
                else
                {
                    // Same decoding and silent reset as channelVisibleNumberIr, applied to the RF
                    // raw value.
                    uint bitPosition = searchForBitPositionAndChannel(channelRf);
                    if(bitPosition == 0)
                        channelInternalRf = 0;
                    return bitPosition;
                }
            
            }
            set
            {
                // Same encoding as the IR setter, routed through channelRf so the link back to IR
                // applies.
                if (binaryModeChannelRf == true)
                    channelRf = value;
                else
                {
                    if (value == 0)
                        channelRf = 0;
                    else                
                        channelRf = (uint)(Math.Pow(2, value - 1));
                }
                OnPropertyChanged("channelVisibleNumberRf");
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Create PresetButton with given settings 
        /// </summary>
        /// <param name="buttonNumber"></param>
        /// <param name="buttonNameShort"></param>
        /// <param name="presetSEConfigIdIr"></param>
        /// <param name="presetSEConfigIdRf"></param>
        /// <param name="irInterface"></param>
        /// <param name="rfInterface"></param>
        /// <param name="irTypeCarrier"></param>
        /// <param name="dualMode"></param>
        /// <param name="linkIrRfChannel"></param>
        /// <param name="linkChannelOffset"></param>
        /// <param name="binaryModeChannelIr"></param>
        /// <param name="binaryModeChannelRf"></param>
        /// <param name="channelIr"></param>
        /// <param name="channelRf"></param>
        public PresetButtonConfig(uint buttonNumber, string buttonNameShort, ushort presetSEConfigIdIr, ushort presetSEConfigIdRf, bool irInterface, bool rfInterface, bool irTypeCarrier, bool dualMode, bool linkIrRfChannel, int linkChannelOffset, bool binaryModeChannelIr, bool binaryModeChannelRf, uint channelIr, uint channelRf)
        {
            // Assignments run through the property setters, so their order matters.
            // linkChannelOffset is set before the binary modes, and a false for either mode then
            // resets it to 0, discarding the offset that was passed in.
            this.buttonNumber = buttonNumber;
            this.buttonNameShort = buttonNameShort;
            this.presetSEConfigIdIr = presetSEConfigIdIr;
            this.presetSEConfigIdRf = presetSEConfigIdRf;
            this.irInterface = irInterface;
            this.rfInterface = rfInterface;
            this.irTypeCarrier = irTypeCarrier;
            this.dualMode = dualMode;
            this.linkIrRfChannel = linkIrRfChannel;
            this.linkChannelOffset = linkChannelOffset;
            this.binaryModeChannelIr = binaryModeChannelIr;
            this.binaryModeChannelRf = binaryModeChannelRf;
            // With linking on, channelIr first writes RF from IR. channelRf then overwrites RF
            // with its own argument and recomputes IR from it, so the channelRf argument decides
            // both values.
            this.channelIr = channelIr;
            this.channelRf = channelRf;
        }

        /// <summary>
        /// Parameterless constructor as XmlSerializer requires. All fields keep their defaults: no
        /// link, offset 0 and non-binary modes.
        /// </summary>
        public PresetButtonConfig()
        {
        }

        /// <summary>
        /// Search for 1 bit on channel properties.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>Position of channel, which is non binary coded.</returns>
        private uint searchForBitPositionAndChannel(uint channel)
        {
            // Scans all 32 bits, remembering the 1-based position of a set bit and returning 0 as
            // soon as a second set bit is found. For example, 0x10 gives 5 and 0x12 gives 0.
            uint bitPosition = 0;
            bool foundFirstValue = false;

            if (channel == 0)
                return 0;

            for (int bit = 0; bit < 32; bit++)
            {
                if ((channel & (1 << bit))>0)
                {
                    bitPosition = (uint)(bit + 1);
                    if (foundFirstValue == false)
                        foundFirstValue = true;
                    else
                        return 0;
                }
            }
            return bitPosition;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
