/*
 * Plain data holder for the general radio settings of a protocol, with constants giving limits and
 * modulation codes. It covers modulation, carrier frequency, output power, preamble, sync word,
 * CRC, data rate and AES settings. It is filled either through the full constructor or, by
 * XmlSerializer, through the empty constructor and the setters.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;


namespace VelvoTra
{
    public class RfGeneralParameter
    {
        public const uint AES_PRIVATE_KEY_LENGTH = 16;
        public const uint CARRIER_FREQUENCY_MIN = 863100000;
        public const uint CARRIER_FREQUENCY_MAX = 869900000;
        public const byte MODULATION_FSK = 0;
        public const byte MODULATION_GFSK = 1;
        public const byte MODULATION_MSK = 2;
        public const uint DATARATE_MIN = 1000;
        public const uint DATARATE_MAX = 500000;


        /// <summary>
        /// Stores each argument as given, without checking it against the limits above; the key
        /// array is kept by reference, so later changes to the caller's array show through.
        /// </summary>
        public RfGeneralParameter(UInt16 protocolVersion, UInt32 aesCounterOBufferValue, byte[] aesPrivateKey,
                      Boolean aesOn, UInt32 carrierFrequency, byte modulation, sbyte outputPower,
                      byte preambleLength, Boolean doubleSyncWord, UInt16 syncWord, Boolean crc, UInt32 datarate,
                      Boolean dataLengthVariable)
        {
            this.protocolVersion = protocolVersion;
            this.aesCounterOBufferValue = aesCounterOBufferValue;
            this.aesPrivateKey = aesPrivateKey;
            this.aesOn = aesOn;
            this.carrierFrequency = carrierFrequency;
            this.modulation = modulation;
            this.outputPower = outputPower;
            this.preambleLength = preambleLength;
            this.doubleSyncWord = doubleSyncWord;
            this.syncWord = syncWord;
            this.crc = crc;
            this.datarate = datarate;
            this.dataLengthVariable = dataLengthVariable;
        }


        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object before it
        /// sets the properties.
        /// </summary>
        public RfGeneralParameter()
        {
        }


        public ushort protocolVersion { get; set; }

        public uint aesCounterOBufferValue { get; set; }

        /// <summary>
        /// Serialized as one keyByte element per byte of the key, whose expected length is
        /// AES_PRIVATE_KEY_LENGTH.
        /// </summary>
        [XmlArrayItem("keyByte")]
        public byte[] aesPrivateKey { get; set; }

        public Boolean aesOn { get; set; }

        public uint carrierFrequency { get; set; }
        /// <summary>
        /// Moduliation type
        /// 0: 2-CFSK
        /// 1: GFSK
        /// 2: MSK
        /// </summary>
        public byte modulation { get; set; }

        public sbyte outputPower { get; set; }

        public byte preambleLength { get; set; }

        public Boolean doubleSyncWord { get; set; }

        public ushort syncWord { get; set; }

        public Boolean crc { get; set; }

        public uint datarate { get; set; }

        public Boolean dataLengthVariable { get; set; }
    }
}
