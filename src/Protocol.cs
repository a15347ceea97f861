/*
 * Packs an address and a data value into the byte buffers of an IR or RF parameter set, decodes
 * them back, and saves or loads lists of protocol records as XML. generateDataIr and
 * generateDataRf take a TelegramAddressRealData and pass it to helpers. Each helper builds a
 * UInt64 telegram, adds parity for some IR variants, and copies the result low byte first into the
 * data and preamble arrays of irParameter or rfParameter. getAddressRealDataIr and
 * getAddressRealDataRf reverse this by reassembling those arrays and shifting and masking out the
 * address and data. dataGenerationKind selects the decoding layout and gates RF generation, while
 * IR generation keys on irParameter.protocolVersion instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Win32;

namespace VelvoTra
{
    public class Protocol
    {
        /// <summary>
        /// Serialized as the XML attribute id rather than as a child element.
        /// </summary>
        [XmlAttribute("id")]
        public UInt16 id { get; set; }//see PROTOCOL	
        public byte sendInterface { get; set; }
        /// <summary>
        /// Written as a compatibleSensor element holding one sensorType element per entry.
        /// </summary>
        [XmlArray("compatibleSensor"), XmlArrayItem("sensorType")]
        public ObservableCollection<UInt16> compatibleSensor { get; set; }
        /// <summary>
        /// Both parameter objects serve as input and output: the generate methods overwrite their
        /// arrays in place and the get methods read them back.
        /// </summary>
        public IrParameter irParameter { get; set; }
        public RfParameter rfParameter { get; set; }
        /// <summary>
        /// Chooses the decoding layout in getAddressRealDataIr and getAddressRealDataRf and, for
        /// RF, whether generateDataRf writes anything; only the two DATA_GENERATION_KIND_ values
        /// below are handled.
        /// </summary>
        public byte dataGenerationKind { get; set; }

        /// <summary>
        /// Public parameterless constructor that XmlSerializer needs to create instances while
        /// loading; every reference property stays null until set.
        /// </summary>
        public Protocol()
        {
        }

        /// <summary>
        /// Sets dataGenerationKind to DATA_GENERATION_KIND_STANDARD, the same value the property
        /// would hold by default.
        /// </summary>
        public Protocol(UInt16 id, byte sendInterface, ObservableCollection<UInt16> compatibleSensor, IrParameter irParameter, RfParameter rfParameter)
        {
            this.id = id;
            this.sendInterface = sendInterface;
            this.compatibleSensor = compatibleSensor;
            this.irParameter = irParameter;
            this.rfParameter = rfParameter;
            dataGenerationKind = DATA_GENERATION_KIND_STANDARD;
        }

        /// <summary>
        /// Stores the collection and parameter objects by reference, so the caller sees any change
        /// made to them through this Protocol.
        /// </summary>
        public Protocol(UInt16 id, byte sendInterface, ObservableCollection<UInt16> compatibleSensor, IrParameter irParameter, RfParameter rfParameter, byte dataGenerationKind)
        {
            this.id = id;
            this.sendInterface = sendInterface;
            this.compatibleSensor = compatibleSensor;
            this.irParameter = irParameter;
            this.rfParameter = rfParameter;
            this.dataGenerationKind = dataGenerationKind;
        }

        /// <summary>
        /// The IR branches cast these values to byte and compare them against
        /// irParameter.protocolVersion.
        /// </summary>
        public enum PROTOCOL_ID : UInt16
        {
            PROTOCOL_VERSION_ID_IR_SIEMENS_KLAUS = 0x0001,
            PROTOCOL_VERSION_ID_IR_CARRIER_16_TELEGRAMS_IRS = 0x0002,//irs
            PROTOCOL_VERSION_ID_RF_16_TELEGRAMS_IRS = 0x0003,//irs

            PROTOCOL_VERSION_ID_IR_CARRIER_IRS = 0x0004,
            PROTOCOL_VERSION_ID_RF_IRS = 0x0005,
            PROTOCOL_VERSION_ID_IR_PPM_IRS = 0x0006,

            PROTOCOL_VERSION_ID_IR_CARRIER_160MS_BURST_IRS = 0x0007,//160ms burst-irs

            PROTOCOL_VERSION_ID_IR_CD_CARRIER = 0x0008,
            PROTOCOL_VERSION_ID_IR_SMS = 0x0009,
            PROTOCOL_VERSION_ID_IR_SPB_ESL = 0x000A,
            PROTOCOL_VERSION_ID_IR_INFRAFERN = 0x000B,

            PROTOCOL_VERSION_ID_TEST = 0xFFFF,	//test-protocol for irs                                            
        }

        public const byte SEND_INTERFACE_IR = 0;
        public const byte SEND_INTERFACE_RF = 1;
        public const byte SEND_INTERFACE_RFIR = 2;
        public const byte SEND_INTERFACE_OFF = 3;

        /// <summary>
        /// Selectors for dataGenerationKind; any other value makes the decode methods return an
        /// untouched result and makes generateDataRf do nothing.
        /// </summary>
        public const byte DATA_GENERATION_KIND_STANDARD = 0;
        public const byte DATA_GENERATION_KIND_IR_CARRIER_IRS = 1;

        /// <summary>
        /// Does nothing unless currentData is a TelegramAddressRealData. Carrier, 16-telegram and
        /// 160 ms burst IRS share one packer, PPM IRS has its own, and Siemens and SMS encode data
        /// alone; any other protocolVersion leaves irParameter untouched.
        /// </summary>
        public void generateDataIr(Object currentData)
        {
            if (currentData is TelegramAddressRealData)
            {
                TelegramAddressRealData res = currentData as TelegramAddressRealData;
                if ((irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS)                       //euro_irs
                    || (irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_16_TELEGRAMS_IRS)    //euro_irs16
                    || (irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_160MS_BURST_IRS))     //burst_irs160
                {
                    generateIrCarrierIrsDataHelperFunction(res.realData, res.address);
                }
                else if (irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_PPM_IRS)                  //ppm_irs
                {
                    generateIrPpmIrsDataHelperFunction(res.realData, res.address);
                }
                else if ((irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_SIEMENS_KLAUS)
                    || (irParameter.protocolVersion == (byte)PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_SMS))
                {
                    //info - generate only realdata without address
                    generateIrSiemensDataHelperFunction(res.realData);
                }
            }
        }

        /// <summary>
        /// Writes rfParameter only for DATA_GENERATION_KIND_STANDARD; with any other kind or input
        /// type the buffers keep their contents.
        /// </summary>
        public void generateDataRf(Object currentData)
        {
            if (currentData is TelegramAddressRealData)
            {
                TelegramAddressRealData res = currentData as TelegramAddressRealData;
                if (dataGenerationKind == DATA_GENERATION_KIND_STANDARD)
                {
                    generateRfDataHelperFunction(res.realData, res.address);
                }
            }
        }

        /// <summary>
        /// Places the address at dataFirstBitIndexAddress and realDat directly above it. Example: 4
        /// address bits at index 0, address 0x1F and realDat 0x3 give 0xF | 0x30 = 0x3F, since the
        /// address is first masked to its width.
        /// </summary>
        private void generateIrCarrierIrsDataHelperFunction(UInt32 realDat, UInt32 address)
        {
            List<byte> ddList = new List<byte>();

            UInt64 dat = (((UInt64)(address & (((UInt32)1 << irParameter.numberAddressBits) - 1))) << irParameter.dataFirstBitIndexAddress)
                         | (((UInt64)realDat) << (irParameter.numberAddressBits + irParameter.dataFirstBitIndexAddress));

            // When checkParity finds an odd number of ones in the low dataNumberBits bits, bit 12
            // is ORed in; that makes the count even only if bit 12 was clear.
            if (checkParity(dat, irParameter.dataNumberBits) == false)
            {
                dat |= (UInt32)1 << 12;
            }

            // Rounds up to whole bytes: 13 bits give 1 here, then 2 after the remainder check.
            UInt16 numberBytes = (byte)(irParameter.dataNumberBits / 8);
            if ((irParameter.dataNumberBits % 8) > 0)
            {
                numberBytes++;
            }

            // Emits the low byte first; Array.Copy below throws if irParameter.data is shorter
            // than numberBytes.
            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }


            Array.Copy(ddList.ToArray(), 0, irParameter.data, 0, numberBytes);
            ddList.Clear();

            // The preamble holds only the address, unmasked, at its own start index, with bit 3 as
            // its parity bit.
            dat = (((UInt64)address) << irParameter.preambleFirstBitIndexAddress);

            if (checkParity(dat, irParameter.preambleNumberBits) == false)
            {
                dat |= (UInt32)1 << 3;
            }

            numberBytes = (byte)(irParameter.preambleNumberBits / 8);
            if ((irParameter.preambleNumberBits % 8) > 0)
            {
                numberBytes++;
            }

            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }
            Array.Copy(ddList.ToArray(), 0, irParameter.preambleData, 0, numberBytes);
        }


        /// <summary>
        /// Counts the set bits among the lowest bitLength bits and returns true when the count is
        /// even. Example: 0b1011 with bitLength 4 has three ones and returns false; with bitLength
        /// 2 it has two and returns true.
        /// </summary>
        private Boolean checkParity(UInt64 data, ushort bitLength)
        {
            int i = 0;
            int j = 0;
            UInt16 sum = 0;

            UInt64 rotateHelper = 1;

            for (i = 0; i < bitLength; i++)
            {
                // j advances in step with i, so the mask tests bit i.
                UInt64 mask = rotateHelper << j++;
                if ((data & mask) != 0)
                {
                    sum++;
                }
            }
            if ((sum & 0x01) > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same packing as the carrier variant, except that the address is not masked to
        /// numberAddressBits, so address bits above that width overlap realDat, and the data parity
        /// bit is bit 20.
        /// </summary>
        private void generateIrPpmIrsDataHelperFunction(UInt32 realDat, UInt32 address)
        {
            List<byte> ddList = new List<byte>();

            UInt64 dat = (((UInt64)address) << irParameter.dataFirstBitIndexAddress) | (((UInt64)realDat) << (irParameter.numberAddressBits +
                irParameter.dataFirstBitIndexAddress));

            if (checkParity(dat, irParameter.dataNumberBits) == false)
            {
                dat |= (UInt32)1 << 20;
            }

            int numberBytes = irParameter.dataNumberBits / 8;
            if ((irParameter.dataNumberBits % 8) > 0)
            {
                numberBytes++;
            }

            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }

            Array.Copy(ddList.ToArray(), 0, irParameter.data, 0, numberBytes);
            ddList.Clear();

            // The preamble reuses dataFirstBitIndexAddress and dataNumberBits for placement and
            // parity, with parity in bit 12, while its length comes from preambleNumberBits.
            dat = (((UInt64)address) << irParameter.dataFirstBitIndexAddress);

            if (checkParity(dat, irParameter.dataNumberBits) == false)
            {
                dat |= (UInt32)1 << 12;
            }

            // Rounds bits up to whole bytes, so a 13-bit preamble keeps its parity bit 12.
            numberBytes = irParameter.preambleNumberBits / 8;
            if ((irParameter.preambleNumberBits % 8) > 0)
            {
                numberBytes++;
            }
            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }
            Array.Copy(ddList.ToArray(), 0, irParameter.preambleData, 0, numberBytes);
        }

        /// <summary>
        /// Lengths come in whole bytes and no parity is added. The preamble is the same telegram
        /// with PREAMBLE_BIT_MASK (bit 20) ORed in; postambleData is not written.
        /// </summary>
        private void generateRfDataHelperFunction(UInt32 realDat, UInt32 address)
        {
            List<byte> ddList = new List<byte>();

            UInt64 dat = (((UInt64)address) << rfParameter.dataFirstBitIndexAddress)
                | (((UInt64)realDat) << (rfParameter.numberAddressBits + rfParameter.dataFirstBitIndexAddress));


            UInt16 numberBytes = rfParameter.dataNumberBytes;
            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }

            Array.Copy(ddList.ToArray(), 0, rfParameter.data, 0, numberBytes);
            ddList.Clear();

            dat = (((UInt64)address) << rfParameter.dataFirstBitIndexAddress)
                | (((UInt64)realDat) << (rfParameter.numberAddressBits + rfParameter.dataFirstBitIndexAddress))
                | RfParameter.PREAMBLE_BIT_MASK;

            numberBytes = rfParameter.preambleNumberBytes;
            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }
            Array.Copy(ddList.ToArray(), 0, rfParameter.preambleData, 0, numberBytes);
        }

        /// <summary>
        /// Writes realDat alone, low byte first. Only the lowest ceil(dataNumberBits/8) bytes are
        /// kept, so 12 bits keep 16 bits of the value.
        /// </summary>
        private void generateIrSiemensDataHelperFunction(UInt32 realDat)
        {
            List<byte> ddList = new List<byte>();

            UInt64 dat = realDat;

            UInt16 numberBytes = (byte)(irParameter.dataNumberBits / 8);
            if ((irParameter.dataNumberBits % 8) > 0)
            {
                numberBytes++;
            }

            for (int i = 0; i < numberBytes; i++)
            {
                ddList.Add((byte)(dat & 0xFF));
                dat >>= 8;
            }

            Array.Copy(ddList.ToArray(), 0, irParameter.data, 0, numberBytes);
        }

        /// <summary>
        /// Decodes irParameter.data only and sets realPreambleData to 0. Under STANDARD the address
        /// is read only when numberAddressBits is positive, whereas the carrier-IRS kind always
        /// reads it.
        /// </summary>
        public TelegramAddressRealData getAddressRealDataIr()
        {
            TelegramAddressRealData res = new TelegramAddressRealData();

            //euro
            if (dataGenerationKind == DATA_GENERATION_KIND_STANDARD)
            {
                if (irParameter.numberAddressBits > 0)
                {
                    res.address = getAddressHelperFunction(true, irParameter.data, irParameter.dataNumberBits, irParameter.numberAddressBits, irParameter.dataFirstBitIndexAddress);
                }

                res.realData = getRealDataHelperFunction(true, irParameter.data, irParameter.dataNumberBits,
                    irParameter.numberAddressBits, irParameter.dataFirstBitIndexAddress);
                res.realPreambleData = 0;
            }
            if (dataGenerationKind == DATA_GENERATION_KIND_IR_CARRIER_IRS)
            {
                res.address = getAddressHelperFunction(true, irParameter.data, irParameter.dataNumberBits, irParameter.numberAddressBits, irParameter.dataFirstBitIndexAddress);

                // The carrier-IRS kind selects the extraction that takes data from bit 2 upward.
                res.realData = getRealDataHelperFunction(true, irParameter.data, irParameter.dataNumberBits,
                    irParameter.numberAddressBits, irParameter.dataFirstBitIndexAddress, DATA_GENERATION_KIND_IR_CARRIER_IRS);

                res.realPreambleData = 0;
            }

            return res;
        }

        /// <summary>
        /// Passes byte counts with isIrData false so the helpers convert them to bits. Preamble and
        /// postamble are decoded with the data's numberAddressBits but their own start indices;
        /// other kinds return the result as constructed.
        /// </summary>
        public TelegramAddressRealData getAddressRealDataRf()
        {
            TelegramAddressRealData res = new TelegramAddressRealData();

            //euro
            if (dataGenerationKind == DATA_GENERATION_KIND_STANDARD)
            {
                if (rfParameter.numberAddressBits > 0)
                {
                    res.address = getAddressHelperFunction(false, rfParameter.data, rfParameter.dataNumberBytes, rfParameter.numberAddressBits, rfParameter.dataFirstBitIndexAddress);
                }

                res.realData = getRealDataHelperFunction(false, rfParameter.data, rfParameter.dataNumberBytes, rfParameter.numberAddressBits, rfParameter.dataFirstBitIndexAddress);

                res.realPreambleData = getRealDataHelperFunction(false, rfParameter.preambleData, rfParameter.preambleNumberBytes, rfParameter.numberAddressBits, rfParameter.preambleFirstBitIndexAddress);
                res.realPostambleData = getRealDataHelperFunction(false, rfParameter.postambleData, rfParameter.postambleNumberBytes, rfParameter.numberAddressBits, rfParameter.postambleFirstBitIndexAddress);
            }

            return res;
        }

        /// <summary>
        /// Assembles the first ceil(bits/8) bytes of data low byte first, then shifts right by
        /// firstBitIndexAddress and keeps numberAddressBits bits. Example: data {0x3F}, 8 bits and
        /// 4 address bits at index 0 give 0xF.
        /// </summary>
        private UInt32 getAddressHelperFunction(Boolean isIrData, byte[] data, byte numberBitsOrBytes, byte numberAddressBits, UInt16 firstBitIndexAddress)
        {
            UInt64 dat = 0;

            // A zero length returns 0 before data is touched, so a null array does no harm in that
            // case.
            if (numberBitsOrBytes == 0)
            {
                return 0;
            }

            if (isIrData == false)
            {
                // The multiplication stays in byte arithmetic, so counts of 32 or more wrap
                // around; 8 bytes become 64 bits, the width of dat.
                numberBitsOrBytes *= 8;
            }

            // The difference is computed as an int and can go negative; the error dialog is shown
            // and decoding still continues.
            if ((numberBitsOrBytes - numberAddressBits) < 0)
            {
                Global.messageBoxErrorCode(Global.ERROR_NUMBER_OF_BITS_NOT_VALID);
            }

            UInt16 numberBytes = (byte)(numberBitsOrBytes / 8);
            if ((numberBitsOrBytes % 8) > 0)
            {
                numberBytes++;
            }

            for (int i = 0; i < numberBytes; i++)
            {
                dat |= (UInt64)data[i] << (i * 8);
            }

            // The mask is built in double through Math.Pow and converted to UInt64, and the result
            // is truncated to 32 bits.
            return (UInt32)((dat >> firstBitIndexAddress) & ((UInt64)(Math.Pow(2, numberAddressBits) - 1)));
        }

        /// <summary>
        /// Decodes with the STANDARD layout whatever the instance's dataGenerationKind is.
        /// </summary>
        private UInt32 getRealDataHelperFunction(Boolean isIrData, byte[] data, byte numberBitsOrBytes, byte numberAddressBits,
            UInt16 firstBitIndexAddress)
        {
            return getRealDataHelperFunction(isIrData, data, numberBitsOrBytes, numberAddressBits, firstBitIndexAddress, DATA_GENERATION_KIND_STANDARD);
        }

        /// <summary>
        /// The dataGenerationKind parameter hides the property of the same name, so the branch
        /// taken follows the argument. Kinds other than the two handled return 0.
        /// </summary>
        private UInt32 getRealDataHelperFunction(Boolean isIrData, byte[] data, byte numberBitsOrBytes, byte numberAddressBits,
            UInt16 firstBitIndexAddress, UInt16 dataGenerationKind)
        {
            UInt64 dat = 0;
            UInt32 res = 0;

            if (numberBitsOrBytes == 0)
            {
                return 0;
            }

            if (isIrData == false)
            {
                numberBitsOrBytes *= 8;
            }

            if ((numberBitsOrBytes - numberAddressBits) < 0)
            {
                Global.messageBoxErrorCode(Global.ERROR_NUMBER_OF_BITS_NOT_VALID);
            }

            UInt16 numberBytes = (byte)(numberBitsOrBytes / 8);
            if ((numberBitsOrBytes % 8) > 0)
            {
                numberBytes++;
            }

            for (int i = 0; i < numberBytes; i++)
            {
                dat |= (UInt64)data[i] << (i * 8);
            }

            // The IR standard layout leaves the top telegram bit out of the data width. Example:
            // 13 bits with 4 address bits at index 0 give an 8-bit mask over bits 4 to 11, leaving
            // out bit 12, where generateIrCarrierIrsDataHelperFunction puts parity.
            if ((dataGenerationKind == DATA_GENERATION_KIND_STANDARD) && (isIrData == true))
            {
                if (firstBitIndexAddress == 0)
                {
                    res = (UInt32)((dat >> (numberAddressBits)) & ((UInt64)(Math.Pow(2, numberBitsOrBytes - numberAddressBits - 1) - 1)));
                }
                else
                {
                    // With the address not at bit 0, data starts above the address, as generated.
                    res = (UInt32)((dat >> (numberAddressBits + firstBitIndexAddress)) & ((UInt64)(Math.Pow(2, numberBitsOrBytes - numberAddressBits - firstBitIndexAddress - 1) - 1)));
                }
            }
            else if (dataGenerationKind == DATA_GENERATION_KIND_STANDARD)
            {
                // Without address bits the whole assembled value is returned, truncated to 32
                // bits.
                if (numberAddressBits == 0)
                {
                    res = (UInt32)dat;
                }
                else if (firstBitIndexAddress == 0)
                {
                    // RF keeps every bit above the address. Example: 4 bytes with 8 address bits
                    // make 32 bits and return bits 8 to 31.
                    res = (UInt32)((dat >> (numberAddressBits)) & ((UInt64)(Math.Pow(2, numberBitsOrBytes - numberAddressBits) - 1)));
                }
                else
                {
                    res = (UInt32)((dat >> (numberAddressBits + firstBitIndexAddress)) & ((UInt64)(Math.Pow(2, numberBitsOrBytes - numberAddressBits - firstBitIndexAddress) - 1)));
                }
            }
            else if (dataGenerationKind == DATA_GENERATION_KIND_IR_CARRIER_IRS)
            {
                // The width is total bits minus address bits minus 2; for 16 bits and 4 address
                // bits the mask is 10 bits wide.
                res = (UInt32)((dat >> (2)) & ((UInt64)(Math.Pow(2, numberBitsOrBytes - numberAddressBits - 2) - 1)));
            }

            return res;
        }

        /// <summary>
        /// Shows a Microsoft.Win32 save dialog that opens in Global.PATH_XML_DATA_PROJECT with
        /// Global.FILENAME_PROTOCOL suggested; a cancelled dialog writes nothing.
        /// </summary>
        public static void serializeListToXML(ObservableCollection<Protocol> protocolList)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.InitialDirectory = Global.PATH_XML_DATA_PROJECT;
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FileName = Global.FILENAME_PROTOCOL;
            saveFileDialog1.DefaultExt = ".xml";
            saveFileDialog1.Filter = "XML|*.xml";

            // ShowDialog returns a nullable bool, so only an explicit true goes on.
            if (saveFileDialog1.ShowDialog() == true)
            {
                // The namespace argument must match the one deserializeListFromXML uses, or saved
                // files will not load back.
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Protocol>), Global.XML_NAMESPACE);
                // The writer is closed even if Serialize throws.
                using TextWriter writer = new StreamWriter(saveFileDialog1.FileName);
                serializer.Serialize(writer, protocolList);
                writer.Close();
            }
        }

        /// <summary>
        /// Loads from the fixed Global.PATH_PROTOCOL rather than from a chosen file; any file or
        /// XML error reaches the caller through the rethrow.
        /// </summary>
        public static ObservableCollection<Protocol> deserializeListFromXML()
        {
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(ObservableCollection<Protocol>), Global.XML_NAMESPACE);
                using TextReader textReader = new StreamReader(Global.PATH_PROTOCOL);
                // The cast holds because the serializer was built for
                // ObservableCollection<Protocol>.
                ObservableCollection<Protocol> resultList = (ObservableCollection<Protocol>)deserializer.Deserialize(textReader);
                textReader.Close();
                return resultList;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
