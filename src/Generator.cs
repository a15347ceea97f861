/*
 * Each public method builds a fresh ObservableCollection of hard-coded catalogue entries and keeps
 * no state between calls. The entries refer to one another only by ushort ids cast from the enums
 * of Handsender, Steuereinheit, Protocol, RfGeneralProtocol and Preset. The two transmitters name
 * the Simply unit as compatible, and that unit names both transmitters, both protocols and the one
 * RF general protocol back. generatePresetList builds its unit and button configs through the two
 * private helpers and calls them again for each preset, so the two presets share no config
 * objects. The tests compare the serialized lists with the shipped files, so any change here must
 * also be made in those files.
 */
using System;
using System.Collections.ObjectModel;

namespace VelvoTra
{
    /// <summary>
    /// Builds the catalogue lists that the Test tab writes to XML. The shipped Data files are
    /// these lists, so every id named here must resolve in the other lists.
    /// </summary>
    class Generator
    {
        public static ObservableCollection<Handsender> generateHandsenderList()
        {
            ObservableCollection<Handsender> list = new ObservableCollection<Handsender>();
            // The 2 here, and the 6 below, match the button counts that generatePresetList passes
            // for each transmitter's preset; the catalogue test compares a preset's button
            // elements with handsender.buttonCount.
            list.Add(new Handsender((ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_2, "HS_MN_IRF_2", 2, true, true,
                new ObservableCollection<ushort>() { (ushort)Steuereinheit.STEUEREINHEIT_TYPE.CONTROLUNIT_TYPE_SIMPLY }));
            list.Add(new Handsender((ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_6, "HS_MN_IRF_6", 6, true, true,
                new ObservableCollection<ushort>() { (ushort)Steuereinheit.STEUEREINHEIT_TYPE.CONTROLUNIT_TYPE_SIMPLY }));
            return list;
        }

        public static ObservableCollection<Steuereinheit> generateSteuereinheitList()
        {
            ObservableCollection<Steuereinheit> list = new ObservableCollection<Steuereinheit>();
            // Each of the three id lists must name an entry that another generator builds: the IR
            // and RF protocols, the RFPS1_868 general protocol and both transmitters.
            // Start_ShippedCatalogueLoadsAndEveryIdResolves checks each of them against the
            // shipped files.
            list.Add(new Steuereinheit((ushort)Steuereinheit.STEUEREINHEIT_TYPE.CONTROLUNIT_TYPE_SIMPLY, "Simply", 15, 1, 255,
                new ObservableCollection<UInt16>() { (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS, (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_RF_IRS },
                new ObservableCollection<UInt16>() { (ushort)RfGeneralProtocol.RFGENERALPROTOCOL_ID.RFGENERALPROTOCOL_VERSION_ID_RFPS1_868 },
                new ObservableCollection<UInt16>() { (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_2, (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_6 }));
            return list;
        }

        /// <summary>
        /// IR carrier IRS: 8 address bits from bit 0, 4 channel bits above them and the parity at
        /// bit 12. RF IRS: 16 address bits from bit 0 and 8 channel bits above them in 3 bytes.
        /// </summary>
        public static ObservableCollection<Protocol> generateProtocolList()
        {
            ObservableCollection<Protocol> list = new ObservableCollection<Protocol>();
            // The two-byte buffer with 13 bits holds the data word from the summary as bits 0 to
            // 12, so its second byte carries the channel bits and the parity as 0x10, which is the
            // mask the tests check.
            list.Add(new Protocol((ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS, Protocol.SEND_INTERFACE_IR, new ObservableCollection<UInt16>(),
                new IrParameter((ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS, 0, 0, 26316, 0, 0, 0, null, 0, 8,
                    new byte[1], 4, 0, 0,
                    new byte[2], 13, 0, 0,
                    null, 0, 0, 0),
                null, Protocol.DATA_GENERATION_KIND_STANDARD));
            // Both three-byte buffers receive the 24-bit address and channel word; the tests
            // expect the second copy to carry bit 20 as well, as 0x10 in its third byte.
            list.Add(new Protocol((ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_RF_IRS, Protocol.SEND_INTERFACE_RF, new ObservableCollection<UInt16>(),
                null,
                new RfParameter(0, false, 16,
                    new byte[3], 3, 0, 0,
                    new byte[3], 3, 0, 5,
                    null, 0, 0, 0),
                Protocol.DATA_GENERATION_KIND_STANDARD));
            return list;
        }

        public static ObservableCollection<RfGeneralProtocol> generateRfGeneralProtocolList()
        {
            ObservableCollection<RfGeneralProtocol> list = new ObservableCollection<RfGeneralProtocol>();
            // This id is the one that the Simply unit lists and that every preset unit config
            // points to.
            list.Add(new RfGeneralProtocol((ushort)RfGeneralProtocol.RFGENERALPROTOCOL_ID.RFGENERALPROTOCOL_VERSION_ID_RFPS1_868, new ObservableCollection<ushort>(),
                new RfGeneralParameter((ushort)RfGeneralProtocol.RFGENERALPROTOCOL_ID.RFGENERALPROTOCOL_VERSION_ID_RFPS1_868, 0, new byte[RfGeneralParameter.AES_PRIVATE_KEY_LENGTH],
                    false, 868300000, RfGeneralParameter.MODULATION_GFSK, 10,
                    4, false, 0xD391, true, 38400,
                    true)));
            return list;
        }

        /// <summary>
        /// Two control units on different addresses; each button sends one bit channel of its
        /// unit over IR and RF alike.
        /// </summary>
        public static ObservableCollection<Preset> generatePresetList()
        {
            ObservableCollection<Preset> list = new ObservableCollection<Preset>();
            // Each preset gets new unit and button lists from the helpers, so editing one preset's
            // configs leaves the other untouched.
            list.Add(new Preset((ushort)Preset.PRESET_ID.PRESET_ID_STANDARD_HS_MN_IRF_2_2CU_SY, "HS_MN_IRF_2 2CU Simply", (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_2, false, true,
                generatePresetSEConfigList(), generatePresetButtonConfigList(2)));
            list.Add(new Preset((ushort)Preset.PRESET_ID.PRESET_ID_STANDARD_HS_MN_IRF_6_2CU_SY, "HS_MN_IRF_6 2CU Simply", (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_6, false, true,
                generatePresetSEConfigList(), generatePresetButtonConfigList(6)));
            return list;
        }

        private static ObservableCollection<PresetSEConfig> generatePresetSEConfigList()
        {
            ObservableCollection<PresetSEConfig> list = new ObservableCollection<PresetSEConfig>();
            // The values 1 and 2 are both the config id that the buttons refer to and the last
            // constructor argument, so the two units differ only there.
            for (ushort id = 1; id <= 2; id++)
            {
                list.Add(new PresetSEConfig(id, (ushort)Steuereinheit.STEUEREINHEIT_TYPE.CONTROLUNIT_TYPE_SIMPLY,
                    (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS, (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_RF_IRS,
                    (ushort)RfGeneralProtocol.RFGENERALPROTOCOL_ID.RFGENERALPROTOCOL_VERSION_ID_RFPS1_868, id));
            }
            return list;
        }

        /// <summary>
        /// The first half of the buttons goes to CU1, the rest to CU2, each half on channels 1, 2,
        /// 4 and so on.
        /// </summary>
        private static ObservableCollection<PresetButtonConfig> generatePresetButtonConfigList(uint buttonCount)
        {
            ObservableCollection<PresetButtonConfig> list = new ObservableCollection<PresetButtonConfig>();
            // Rounding up gives the first unit the extra button when the count is odd: 2 gives 1,
            // 6 gives 3 and 5 gives 3, which leaves 2 buttons for CU2. With 0 buttons the loop
            // never runs, so the modulo below never sees a zero divisor.
            uint half = (buttonCount + 1) / 2;
            for (uint button = 1; button <= buttonCount; button++)
            {
                ushort seConfigId = (ushort)((button <= half) ? 1 : 2);
                // The channel restarts at bit 0 for each half. With 6 buttons, buttons 1 to 3 and
                // 4 to 6 both get 1, 2 and 4. With 2 buttons, half is 1, so both buttons get
                // channel 1, one on each unit.
                uint channel = (uint)1 << (int)((button - 1) % half);
                // The button number serves as its label, and IR and RF use the same unit config
                // and the same single-bit channel.
                list.Add(new PresetButtonConfig(button, Convert.ToString(button), seConfigId, seConfigId, true, true, true, false, true, 0, false, false, channel, channel));
            }
            return list;
        }

        public static ObservableCollection<Preferences> generatePreferencesList()
        {
            ObservableCollection<Preferences> list = new ObservableCollection<Preferences>();
            // The single entry is the first-start default; the preferences test expects de-DE
            // after it deletes the per-user file.
            list.Add(new Preferences("de-DE"));
            return list;
        }
    }
}
