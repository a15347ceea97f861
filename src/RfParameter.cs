/*
 * Holds the RF telegram layout and the byte buffers that Protocol fills and decodes. Preamble,
 * data and postamble each have an array, a byte count and the bit index where the address starts,
 * and all three share numberAddressBits. Protocol writes the data and preamble arrays in place and
 * reads all three back.
 */
using System;
using System.Xml.Serialization;

namespace VelvoTra
{
    public class RfParameter
    {
        public const byte DATA_LENGTH_MAX = 8;
        public const UInt16 DATA_TELEGRAM_NUMBER_INFINITE = 0;
        /// <summary>
        /// Bit 20; Protocol ORs it into the RF preamble, so the generated preamble differs from the
        /// data only there.
        /// </summary>
        public const UInt32 PREAMBLE_BIT_MASK = (UInt32)1 << 20;

        public UInt16 burstTime { get; set; }
        public Boolean aesWeakMode { get; set; }
        /// <summary>
        /// Shared by data, preamble and postamble when Protocol decodes them.
        /// </summary>
        public byte numberAddressBits { get; set; }

        /// <summary>
        /// With no XmlArray attribute the element keeps the property name, and each byte becomes a
        /// dataByte element.
        /// </summary>
        [XmlArrayItem("dataByte")]
        public byte[] preambleData { get; set; }
        /// <summary>
        /// Counts bytes, not bits; Protocol multiplies it by 8 when decoding.
        /// </summary>
        public byte preambleNumberBytes { get; set; }
        public UInt16 preambleFirstBitIndexAddress { get; set; }
        public byte preambleSecondTelegramPosition { get; set; }

        [XmlArray("data"), XmlArrayItem("dataByte")]
        public byte[] data { get; set; }
        public byte dataNumberBytes { get; set; }
        public UInt16 dataFirstBitIndexAddress { get; set; }
        public UInt16 dataTelegramNumber { get; set; }

        [XmlArrayItem("dataByte")]
        public byte[] postambleData { get; set; }
        public byte postambleNumberBytes { get; set; }
        public UInt16 postambleFirstBitIndexAddress { get; set; }
        public byte postambleTelegramNumber { get; set; }

        public RfParameter() { }

        /// <summary>
        /// Stores the arrays by reference, so Protocol's generate methods write into the caller's
        /// buffers.
        /// </summary>
        public RfParameter(UInt16 burstTime, Boolean aesWeakMode,
            byte numberAddressBits, byte[] preambleData, byte preambleNumberBytes, UInt16 preambleFirstBitIndexAddress, byte preambleSecondTelegramPosition,
            byte[] data, byte dataNumberBytes, UInt16 dataFirstBitIndexAddress, UInt16 dataTelegramNumber,
            byte[] postambleData, byte postambleNumberBytes, UInt16 postambleFirstBitIndexAddress, byte postambleTelegramNumber)
        {
            this.burstTime = burstTime;
            this.aesWeakMode = aesWeakMode;
            this.numberAddressBits = numberAddressBits;
            this.preambleData = preambleData;
            this.preambleNumberBytes = preambleNumberBytes;
            this.preambleFirstBitIndexAddress = preambleFirstBitIndexAddress;
            this.preambleSecondTelegramPosition = preambleSecondTelegramPosition;
            this.data = data;
            this.dataNumberBytes = dataNumberBytes;
            this.dataFirstBitIndexAddress = dataFirstBitIndexAddress;
            this.dataTelegramNumber = dataTelegramNumber;
            this.postambleData = postambleData;
            this.postambleNumberBytes = postambleNumberBytes;
            this.postambleFirstBitIndexAddress = postambleFirstBitIndexAddress;
            this.postambleTelegramNumber = postambleTelegramNumber;
        }
    }
}
