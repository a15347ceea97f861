/*
 * Holds one telegram's address together with its real data and its preamble and postamble values,
 * all unsigned 32-bit.
 */
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;


namespace VelvoTra
{
    public class TelegramAddressRealData
    {
        /// <summary>
        /// All four values start at zero, giving an empty entry.
        /// </summary>
        public TelegramAddressRealData()
        {
            this.address = 0;
            this.realData = 0;
            this.realPreambleData = 0;
            this.realPostambleData = 0;
        }


        /// <summary>
        /// Preamble and postamble default to zero when only address and data are given.
        /// </summary>
        public TelegramAddressRealData(uint address, uint realData)
        {
            this.address = address;
            this.realData = realData;
            this.realPreambleData = 0;
            this.realPostambleData = 0;
        }


        public TelegramAddressRealData(uint address, uint realData, uint realPreambleData, uint realPostambleData)
        {
            this.address = address;
            this.realData = realData;
            this.realPreambleData = realPreambleData;
            this.realPostambleData = realPostambleData;
        }


        public uint address { get; set; }

        public uint realData { get; set; }

        public uint realPreambleData { get; set; }

        public uint realPostambleData { get; set; }
    }
}
