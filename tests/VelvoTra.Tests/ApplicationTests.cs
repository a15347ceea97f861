/*
 * Runs the program's data paths against the shipped XML files in the test output directory. The
 * tests generate IR and RF data words, wrap them as PROPA_WRITE telegrams inside USB packets and
 * parse them back. They also read the data back into address and channel, decode info replies,
 * exercise the button channel rules and check that every catalogue id resolves. Other tests check
 * that the Generator lists serialize to exactly the shipped files and that damaged packets and
 * telegrams are flagged. The preferences test deletes and rewrites the per-user preferences file
 * and leaves it set to en-US.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using VelvoTra;
using Xunit;

namespace VelvoTra.Tests
{
    /// <summary>
    /// The program's tasks, through the code that DataHandler, DataArchive and MainWindow run,
    /// short of WPF.
    /// </summary>
    public class ApplicationTests
    {
        // What cwtask_program sends for one PROPA_WRITE: the telegram inside a USB packet.
        private static UsbPacket wrapAsProgramWrite(eget.PropaMemory.enum_propaMemoryIndex index, byte[] parameterData)
        {
            // The telegram always carries a fixed-length data field. Longer parameter data is cut
            // to that length, and shorter data is padded with zeros. The two IR bytes A5 14
            // therefore become A5 14 00 00.
            byte[] data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            Array.Copy(parameterData, data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, parameterData.Length));
            // The memory index becomes the telegram's paid byte. Its values equal the Parameter
            // ids, which is why the asserts below can compare against PROPAID_ values.
            ConfiguratorTelegram telegram = new ConfiguratorTelegram(ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE, (byte)index, data);
            return new UsbPacket(UsbPacket.enum_programmerUsbCommand.PROGRAMMER_USB_COMMAND_SEND_CONF_IR_GET_REPLY,
                                 ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_LENGTH_BYTE, telegram.getByteStream());
        }

        [Fact]
        public void Program_WritesProtocolDataOfAddressAndChannelInUsbPackets()
        {
            // The protocols come from the shipped Protocol.xml and not from Generator, so this
            // test also depends on that file.
            ObservableCollection<Protocol> protocols = Protocol.deserializeListFromXML();
            Protocol protocolIr = protocols.First(p => p.id == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS);
            Protocol protocolRf = protocols.First(p => p.id == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_RF_IRS);
            // 8 address bits from bit 0 give 0xA5, and channel 4 at bit 8 gives 0x0400. 0xA5 has
            // four bits set and the channel adds one, so the odd count sets bit 12 and the word
            // becomes 0x14A5.
            protocolIr.generateDataIr(new TelegramAddressRealData(0xA5, 4));
            // The 16 address bits give 0x1234 and channel 4 sits above them at bit 16, so the
            // bytes are 34 12 04.
            protocolRf.generateDataRf(new TelegramAddressRealData(0x1234, 4));

            // 0xA5 | 4 << 8 has five bits set, so the parity bit 12 is added.
            byte[] ir = wrapAsProgramWrite(eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_PACKET_IR, protocolIr.irParameter.data).getByteStream();
            // Every packet is 32 bytes long, however short the telegram inside it is.
            Assert.Equal(32, ir.Length);
            // Bytes 0 to 3 are the trigger bytes that TransportErrorTests damages. Byte 5 is the
            // telegram length 7 passed to the constructor, and the telegram starts at byte 6.
            Assert.Equal(new byte[] { 0xA5, 0xA5, 0xA5, 0xA5, 0x01, 7 }, ir.Take(6));
            // cmd, paid, then the word 0x14A5 low byte first, padded to four data bytes.
            Assert.Equal(new byte[] { (byte)ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                      (byte)Parameter.enum_protocol_parameterIds.PROPAID_IR_data1, 0xA5, 0x14, 0x00, 0x00 }, ir.Skip(6).Take(6));

            // The RF preamble repeats the data word with bit 20 set.
            Assert.Equal(new byte[] { 0x34, 0x12, 0x04 }, protocolRf.rfParameter.data);
            // 0x04 | 0x10 gives 0x14, so only the third byte differs from the data.
            Assert.Equal(new byte[] { 0x34, 0x12, 0x14 }, protocolRf.rfParameter.preambleData);
            byte[] rf = wrapAsProgramWrite(eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PREAMBLE_PACKET_CMD_RF, protocolRf.rfParameter.preambleData).getByteStream();

            // Each stream must survive the same parsing: the packet and the telegram inside it
            // report no error, and the re-serialized telegram equals the 7 bytes at offset 6, CRC
            // included.
            foreach (byte[] stream in new[] { ir, rf })
            {
                UsbPacket packet = new UsbPacket(stream);
                ConfiguratorTelegram telegram = new ConfiguratorTelegram(packet.data);
                Assert.False(packet.error);
                Assert.False(telegram.error);
                Assert.Equal(stream.Skip(6).Take(7), telegram.getByteStream());
            }
            // Byte 7 is the paid, the second telegram byte after the 6-byte packet header.
            Assert.Equal((byte)Parameter.enum_protocol_parameterIds.PROPAID_RF_preambleData, rf[7]);

            // A PPM preamble of 13 bits keeps its top partial byte with the parity bit 12.
            protocolIr.irParameter.protocolVersion = (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_PPM_IRS;
            protocolIr.irParameter.preambleNumberBits = 13;
            protocolIr.irParameter.preambleData = new byte[2];
            // By the expected bytes, the preamble holds address 0xA4 and bit 12 but not the
            // channel bit, which would be 0x04 in the second byte.
            protocolIr.generateDataIr(new TelegramAddressRealData(0xA4, 4));
            Assert.Equal(new byte[] { 0xA4, 0x10 }, protocolIr.irParameter.preambleData);
        }

        /// <summary>
        /// Parity follows the count of set bits in address and channel: 0xA5 has four and channel 4
        /// or 2 adds one, so five is odd; 0x01 with channel 1 gives two, which is even.
        /// </summary>
        [Theory]
        [InlineData(0xA5u, 4u, true, 0)]
        [InlineData(0x01u, 1u, false, 0)]
        [InlineData(0xA5u, 2u, true, 2)]
        public void Protocol_ReadBackGivesAddressAndChannelThatWereWritten(uint address, uint channel, bool parityBitSet, int firstBitIndexAddress)
        {
            Protocol written = Protocol.deserializeListFromXML().First(p => p.id == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS);
            // The writer and the reader below must use the same first bit index, or the fields
            // would be read from the wrong bits.
            written.irParameter.dataFirstBitIndexAddress = (ushort)firstBitIndexAddress;
            written.generateDataIr(new TelegramAddressRealData(address, channel));
            // 0x10 in byte 1 is bit 12 of the data word.
            Assert.Equal(parityBitSet, (written.irParameter.data[1] & 0x10) != 0);

            // cwtask_getHandsenderProtocol copies the replies into the archive's protocols.
            ObservableCollection<Protocol> archive = Protocol.deserializeListFromXML();
            // The IR protocol is matched by interface and protocol version rather than by id, in
            // the same way as the read-back task.
            Protocol protocolIr = archive.First(p => p.sendInterface == Protocol.SEND_INTERFACE_IR && p.irParameter.protocolVersion == written.irParameter.protocolVersion);
            protocolIr.irParameter.dataFirstBitIndexAddress = (ushort)firstBitIndexAddress;
            // The length comes from the archive's buffer, so only as many bytes as it holds are
            // copied.
            Array.Copy(written.irParameter.data, protocolIr.irParameter.data, protocolIr.irParameter.data.Length);
            TelegramAddressRealData readIr = protocolIr.getAddressRealDataIr();
            Assert.Equal(address, readIr.address);
            Assert.Equal(channel, readIr.realData);

            Protocol protocolRf = archive.First(p => p.sendInterface == Protocol.SEND_INTERFACE_RF);
            protocolRf.rfParameter.dataFirstBitIndexAddress = (ushort)firstBitIndexAddress;
            // Adding 0x0300 sets bits above the first byte, for example 0xA5 becomes 0x03A5, which
            // checks that all 16 RF address bits survive the round trip.
            protocolRf.generateDataRf(new TelegramAddressRealData(address + 0x0300, channel));
            TelegramAddressRealData readRf = protocolRf.getAddressRealDataRf();
            Assert.Equal(address + 0x0300, readRf.address);
            Assert.Equal(channel, readRf.realData);
        }

        [Fact]
        public void Info_ReplyTelegramsGiveTypeSerialNumberAndVersion()
        {
            // Replies as received: cmd, paid, four little-endian data bytes, CRC-8.
            ConfiguratorTelegram type = new ConfiguratorTelegram(new byte[] { 0x00, 0x07, 0x08, 0x00, 0x00, 0x00, 0x4D });
            // 44 33 22 11 read low byte first gives 0x11223344. In the type reply, 08 00 gives
            // 0x0008, which the assert compares with HS_MN_IRF_6.
            ConfiguratorTelegram serial = new ConfiguratorTelegram(new byte[] { 0x00, 0x0A, 0x44, 0x33, 0x22, 0x11, 0xFA });

            Assert.False(type.error);
            Assert.False(serial.error);
            Assert.Equal((ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IRF_6, type.data16);
            Assert.Equal(0x11223344u, serial.data32);
            // The high byte 1 and the low byte 0x0A become "1.10", so the minor part is printed in
            // decimal.
            Assert.Equal("1.10", Programmer.getSoftHardWareVersionFromUInt16(0x010A));
        }

        [Fact]
        public void Buttons_ChannelRules()
        {
            // Both sides start in single-bit mode, unlinked, on channel 1.
            PresetButtonConfig button = new PresetButtonConfig(1, "1", 1, 1, true, true, true, false, false, 0, false, false, 1, 1);

            // Single-bit mode: visible n is bit n - 1.
            button.channelVisibleNumberIr = 3;
            // Visible number 3 means bit 2, which is 4.
            Assert.Equal(4u, button.channelIr);
            Assert.Equal(3u, button.channelVisibleNumberIr);

            // Several bits read as no channel and are cleared.
            button.channelIr = 6;
            Assert.Equal(0u, button.channelVisibleNumberIr);
            Assert.Equal(0u, button.channelIr);

            // Linked: RF = IR + offset, whichever side is set.
            button.binaryModeChannelIr = true;
            button.binaryModeChannelRf = true;
            button.linkIrRfChannel = true;
            button.linkChannelOffset = 2;
            button.channelIr = 3;
            Assert.Equal(5u, button.channelRf);
            button.channelRf = 4;
            Assert.Equal(2u, button.channelIr);
            button.linkChannelOffset = -1;
            button.channelRf = 4;
            Assert.Equal(5u, button.channelIr);
            button.channelIr = 7;
            Assert.Equal(6u, button.channelRf);

            // A linked side below zero stays at channel 0.
            button.linkChannelOffset = -3;
            button.channelIr = 1;
            Assert.Equal(0u, button.channelRf);
            button.linkChannelOffset = 2;
            button.channelRf = 1;
            Assert.Equal(0u, button.channelIr);

            // Single-bit mode on either side drops the offset.
            button.binaryModeChannelRf = false;
            Assert.Equal(0, button.linkChannelOffset);
        }

        [Fact]
        public void Start_ShippedCatalogueLoadsAndEveryIdResolves()
        {
            // Each deserializer reads its shipped Data file; a missing or malformed file fails
            // here, before any cross-check.
            ObservableCollection<Handsender> handsenders = Handsender.deserializeListFromXML();
            ObservableCollection<Steuereinheit> steuereinheiten = Steuereinheit.deserializeListFromXML();
            ObservableCollection<Protocol> protocols = Protocol.deserializeListFromXML();
            ObservableCollection<RfGeneralProtocol> rfGeneralProtocols = RfGeneralProtocol.deserializeListFromXML();

            // Every id that one list names must exist in the list it points into, in both
            // directions between transmitters and units.
            Assert.All(handsenders, hs => Assert.All(hs.compatibleSteuereinheit, type => Assert.Contains(steuereinheiten, se => se.type == type)));
            Assert.All(steuereinheiten, se =>
            {
                Assert.All(se.availableProtocols, id => Assert.Contains(protocols, p => p.id == id));
                Assert.All(se.availableRfGeneralProtocols, id => Assert.Contains(rfGeneralProtocols, p => p.id == id));
                Assert.All(se.compatibleHandsender, type => Assert.Contains(handsenders, hs => hs.type == type));
            });

            // Preset's constructor needs WPF, so Preset.xml is read as plain XML: the preset's
            // transmitter, each unit's type and protocols, and each button's units must resolve.
            XNamespace ns = Global.XML_NAMESPACE;
            XDocument presets = XDocument.Load(Global.PATH_PRESET);
            Assert.NotEmpty(presets.Root.Elements(ns + "Preset"));
            foreach (XElement preset in presets.Root.Elements(ns + "Preset"))
            {
                // First throws when a preset names a transmitter that the catalogue lacks, which
                // fails the test.
                Handsender handsender = handsenders.First(hs => hs.type == (uint)preset.Element(ns + "handsenderType"));
                XElement[] seConfigs = preset.Descendants(ns + "presetSEConfig").ToArray();
                foreach (XElement seConfig in seConfigs)
                {
                    Assert.Contains(steuereinheiten, se => se.type == (uint)seConfig.Element(ns + "steuereinheitType"));
                    // An IR protocol id must name a protocol with IR parameters, and an RF id one
                    // with RF parameters.
                    Assert.Contains(protocols, p => p.id == (uint)seConfig.Element(ns + "irProtocolId") && p.irParameter != null);
                    Assert.Contains(protocols, p => p.id == (uint)seConfig.Element(ns + "rfProtocolId") && p.rfParameter != null);
                    Assert.Contains(rfGeneralProtocols, p => p.id == (uint)seConfig.Element(ns + "rfGeneralProtocolId"));
                }
                XElement[] buttons = preset.Descendants(ns + "presetButtonConfig").ToArray();
                // A preset must define exactly as many buttons as its transmitter has.
                Assert.Equal((int)handsender.buttonCount, buttons.Length);
                foreach (XElement button in buttons)
                {
                    // Ids are compared as element text, so each button's IR and RF config ids must
                    // match a unit config id exactly.
                    Assert.Contains(seConfigs, se => (string)se.Element(ns + "id") == (string)button.Element(ns + "presetSEConfigIdIr"));
                    Assert.Contains(seConfigs, se => (string)se.Element(ns + "id") == (string)button.Element(ns + "presetSEConfigIdRf"));
                }
            }
        }

        [Fact]
        public void Preferences_FirstStartSeedsPerUserFileAndSaveIsReadBack()
        {
            // Deleting the file forces the first-start path, which must seed a new per-user file.
            if (File.Exists(Global.PATH_PREFERENCES)) File.Delete(Global.PATH_PREFERENCES);

            ObservableCollection<Preferences> preferences = Preferences.deserializeListFromXML();
            Assert.True(File.Exists(Global.PATH_PREFERENCES));
            Assert.Equal("de-DE", preferences[0].culture);

            preferences[0].culture = "en-US";
            Preferences.serializeListToXML(preferences);
            // A fresh load must return the saved culture and not the seeded one.
            Assert.Equal("en-US", Preferences.deserializeListFromXML()[0].culture);
        }

        private static string serializeAsTestTab<T>(ObservableCollection<T> list)
        {
            // The namespace is the same one the shipped files use, so the output can be compared
            // byte for byte.
            MemoryStream stream = new MemoryStream();
            TextWriter writer = new StreamWriter(stream);
            new XmlSerializer(typeof(ObservableCollection<T>), Global.XML_NAMESPACE).Serialize(writer, list);
            // Closing the writer flushes it into the stream, and ToArray still works on the closed
            // MemoryStream.
            writer.Close();
            // Line endings are normalized on both sides, so only the content is compared.
            return Encoding.UTF8.GetString(stream.ToArray()).Replace("\r\n", "\n");
        }

        private static string readShipped(params string[] path)
        {
            // The shipped files are read from the test output directory.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(path))).Replace("\r\n", "\n");
        }

        [Fact]
        public void TestTab_GeneratorListsAreTheShippedFiles()
        {
            // The Preset list is left out because its constructor needs WPF; Preset.xml is checked
            // structurally in Start_ShippedCatalogueLoadsAndEveryIdResolves instead.
            Assert.Equal(readShipped("Data", "Handsender.xml"), serializeAsTestTab(Generator.generateHandsenderList()));
            Assert.Equal(readShipped("Data", "Steuereinheit.xml"), serializeAsTestTab(Generator.generateSteuereinheitList()));
            Assert.Equal(readShipped("Data", "Protocol.xml"), serializeAsTestTab(Generator.generateProtocolList()));
            Assert.Equal(readShipped("Data", "RfGeneralProtocol.xml"), serializeAsTestTab(Generator.generateRfGeneralProtocolList()));
            Assert.Equal(readShipped("Preferences.xml"), serializeAsTestTab(Generator.generatePreferencesList()));
        }
    }

    /// <summary>
    /// What waitForUsbPacketAndCheckAllGood rejects.
    /// </summary>
    public class TransportErrorTests
    {
        [Fact]
        public void DamagedPacketsAndTelegramsComeOutWithError()
        {
            ConfiguratorTelegram telegram = new ConfiguratorTelegram(ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_GLOPA_READ, 7, (byte)0);
            byte[] stream = new UsbPacket(UsbPacket.enum_programmerUsbCommand.PROGRAMMER_USB_COMMAND_SEND_CONF_IR_GET_REPLY,
                                          ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_LENGTH_BYTE, telegram.getByteStream()).getByteStream();
            // The undamaged stream must parse cleanly, so each error below comes from its one
            // changed byte.
            Assert.False(new UsbPacket(stream).error);

            byte[] changedData = (byte[])stream.Clone();
            // Byte 20 lies past the telegram in bytes 6 to 12, so the packet's own check must also
            // cover its padding.
            changedData[20] ^= 0x01;
            Assert.True(new UsbPacket(changedData).error);

            byte[] wrongTrigger = (byte[])stream.Clone();
            // Byte 3 is one of the four trigger bytes.
            wrongTrigger[3] = 0x5A;
            Assert.True(new UsbPacket(wrongTrigger).error);

            byte[] wrongCrc = telegram.getByteStream();
            // Byte 6 is the telegram's CRC-8, its last byte.
            wrongCrc[6] ^= 0x01;
            Assert.True(new ConfiguratorTelegram(wrongCrc).error);
        }
    }
}
