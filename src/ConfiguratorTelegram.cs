/*
 * Builds, serializes and parses a fixed 7-byte configurator telegram made of a command byte, a
 * paid_button byte, four data bytes and a CRC-8 byte. The constructors fill the fields and compute
 * the CRC once. getByteStream writes the fields in that order, and the buffer constructor reads
 * them back in the same order. The buffer constructor also recomputes the CRC and sets error when
 * it differs from the received byte. The data8, data16, data32 and status properties all overlay
 * the same data array, starting at data[0].
 */
using System;

namespace VelvoTra
{
    public class ConfiguratorTelegram
    {
        //Constants
        public static readonly byte CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE = 4;
        /// <summary>
        /// 4 data bytes plus cmd, paid_button and crc8 gives a 7-byte frame.
        /// </summary>
        public static readonly byte CONFIGURATOR_TELEGRAM_LENGTH_BYTE = (byte)(CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE + 3); // dennoch fix, weil cmd, paid_button und crc8 noch dazukommen
        public static readonly byte CONFIGURATOR_TELEGRAM_CRC8_INITIAL_VALUE = 0;

        //Enums
        public enum enum_configuratorCommand
        {
           CONFIGURATOR_CMD_GLOPA_READ = 0,
           CONFIGURATOR_CMD_GLOPA_WRITE = 1,
           CONFIGURATOR_CMD_GLOPA_SAVE = 2,
           CONFIGURATOR_CMD_GLOPA_DISCARD = 3,
           CONFIGURATOR_CMD_PROPA_CHOOSE_BUTTON = 4,
           CONFIGURATOR_CMD_PROPA_READ = 5,
           CONFIGURATOR_CMD_PROPA_WRITE = 6,
           CONFIGURATOR_CMD_PROPA_SAVE_END_BUTTON = 7,
           CONFIGURATOR_CMD_PROPA_DISCARD_END_BUTTON = 8,
           CONFIGURATOR_CMD_RFGPA_READ = 9,
           CONFIGURATOR_CMD_RFGPA_WRITE = 10,
           CONFIGURATOR_CMD_RFGPA_SAVE = 11,
           CONFIGURATOR_CMD_RFGPA_DISCARD = 12,
           CONFIGURATOR_CMD_EXIT = 13,
           CONFIGURATOR_CMD_ERROR = 0xFF
        }

        /// <summary>
        /// status stores these in data[0], so ERROR is 0 and OK is 1.
        /// </summary>
        public enum enum_configuratorStatusAnswer
        {
            CONFIGURATOR_STATUS_ERROR,
            CONFIGURATOR_STATUS_OK
        }

        //Properties
        private enum_configuratorCommand cmd;
        private byte paid_button;
        /// <summary>
        /// crc8 is computed only inside the constructors, so later writes to data or to the data
        /// properties leave crc8 and getByteStream's last byte unchanged.
        /// </summary>
        public byte[] data; //Ist wirklich public, weil Telegramm wird manchmal mit Gewalt oder wegen markeranpassung gebaut -> (siehe Global.messageBoxProgramProtocolDataExceeding())
        private byte crc8;
        /// <summary>
        /// Only the buffer constructor can set this to true, when the received CRC does not match.
        /// </summary>
        public bool error;

        #region data functions
        public byte data8
        {
            get
            {
                return data[0];
            }
            set
            {
                data[0] = value;
            }
        }

        /// <summary>
        /// Little-endian: writing 0x1234 stores data[0]=0x34 and data[1]=0x12, leaving data[2] and
        /// data[3] untouched.
        /// </summary>
        public ushort data16
        {
            get
            {
                return (ushort)((data[1] << 8) | data[0]);
            }
            set
            {
                data[0] = (byte)(value & 0x00FF);
                data[1] = (byte)((value >> 8) & 0x00FF);
            }
        }

        /// <summary>
        /// Little-endian across all four bytes: 0x12345678 is stored as data[0..3] = 0x78, 0x56,
        /// 0x34, 0x12.
        /// </summary>
        public UInt32 data32
        {
            get
            {
                return (UInt32)((data[3] << 24) | (data[2] << 16) | (data[1] << 8) | data[0]);
            }
            set
            {
                data[0] = (byte)((value & 0x000000FF));
                data[1] = (byte)((value >> 8) & 0x000000FF);
                data[2] = (byte)((value >> 16) & 0x000000FF);
                data[3] = (byte)((value >> 24) & 0x000000FF);
            }
        }

        /// <summary>
        /// Shares data[0] with data8, data16 and data32, so setting one of them overwrites the low
        /// byte of the others.
        /// </summary>
        public enum_configuratorStatusAnswer status
        {
            get
            {
                return (enum_configuratorStatusAnswer)data[0];
            }
            set
            {
                data[0] = (byte)value;
            }
        }
        #endregion


    #region constructors
        //Constructors
        public ConfiguratorTelegram()
        {
            // cmd stays at its default 0 (CONFIGURATOR_CMD_GLOPA_READ) and crc8 stays 0, because
            // calculateCrc8 is not called here.
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            this.error = false;
        }

        public ConfiguratorTelegram(enum_configuratorCommand cmd, byte paid_button, byte[] data)
        {
            this.cmd = cmd;
            this.paid_button = paid_button;
            // The caller's array is kept by reference and must hold at least four bytes, since
            // calculateCrc8 and getByteStream index data[0..3]; any bytes beyond the fourth are
            // ignored.
            this.data = data;

            //Crc8-Berechnung
            calculateCrc8();
            this.error = false;
        }

        public ConfiguratorTelegram(enum_configuratorCommand cmd, byte paid_button, byte data8)
        {
            this.cmd = cmd;
            this.paid_button = paid_button;
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            this.data8 = data8;

            //Crc8-Berechnung
            calculateCrc8();
            this.error = false;
        }

        public ConfiguratorTelegram(enum_configuratorCommand cmd, byte paid_button, ushort data16)
        {
            this.cmd = cmd;
            this.paid_button = paid_button;
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            this.data16 = data16;

            //Crc8-Berechnung
            calculateCrc8();
            this.error = false;
        }

        public ConfiguratorTelegram(enum_configuratorCommand cmd, byte paid_button, UInt32 data32)
        {
            this.cmd = cmd;
            this.paid_button = paid_button;
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            this.data32 = data32;

            //Crc8-Berechnung
            calculateCrc8();
            this.error = false;
        }

        public ConfiguratorTelegram(enum_configuratorCommand cmd, byte paid_button, enum_configuratorStatusAnswer status)
        {
            this.cmd = cmd;
            this.paid_button = paid_button;
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
            this.status = status;

            //Crc8-Berechnung
            calculateCrc8();
            this.error = false;
        }

        /// <summary>
        /// buffer must hold at least 7 bytes, read as cmd, paid_button, four data bytes and then
        /// the CRC; any bytes beyond the seventh are ignored.
        /// </summary>
        public ConfiguratorTelegram(byte[] buffer)
        {
            int index = 0;

            //Antwort auslesen
            this.cmd = (enum_configuratorCommand)Convert.ToByte(buffer[index++] & 0x00FF);
            this.paid_button = Convert.ToByte(buffer[index++] & 0x00FF);
            this.data = new byte[CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];

            for(int i=0; i<CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE; i++){
                this.data[i] = Convert.ToByte(buffer[index++] & 0x00FF);
            }

            byte crc8GivenInBuffer = Convert.ToByte(buffer[index++] & 0x00FF);

            //Crc8-Berechnung
            calculateCrc8();

            if (crc8GivenInBuffer == this.crc8)
            {
                //Antwort einwandfrei
                this.error = false;
            }
            else
            {
                //Antwort fehlerhaft
                this.error = true;
            }
        }
        #endregion

        #region Byte Functions
        /// <summary>
        /// The byte order here matches the order the buffer constructor reads, so a stream fed back
        /// into that constructor round-trips with error false.
        /// </summary>
        public byte[] getByteStream()
        {
            byte[] buffer = new byte[CONFIGURATOR_TELEGRAM_LENGTH_BYTE];
            int index = 0;

            buffer[index++] = (byte)cmd;
            buffer[index++] = paid_button;

            for (int i = 0; i < CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE; i++)
            {
                buffer[index++] = data[i];
            }

            buffer[index++] = crc8;

            return buffer;
        }
        #endregion

        #region Crc Functions
        /// <summary>
        /// Covers cmd, paid_button and the four data bytes, and never the CRC byte itself, in the
        /// same order as they appear on the wire.
        /// </summary>
        private void calculateCrc8()
        {

            crc8 = CONFIGURATOR_TELEGRAM_CRC8_INITIAL_VALUE;
            crc8 = crc8_update(crc8, (byte)cmd);
            crc8 = crc8_update(crc8, paid_button);

            for (int i = 0; i < CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE; i++)
            {
                crc8 = crc8_update(crc8, data[i]);
            }
        }

        /// <summary>
        /// Processes the byte least-significant bit first, shifting right and XORing with 0x8C
        /// whenever the bit shifted out is 1. For example, crc 0 with dataByte 0x01 yields 0x8C,
        /// 0x46, 0x23, 0x9D, 0xC2, 0x61, 0xBC and finally 0x5E.
        /// </summary>
        private byte crc8_update(byte crc, byte dataByte)
        {
            crc ^= dataByte;

            for (int i = 0; i < 8; i++)
            {
                if ((crc & 0x01) == 1)
                {
                    crc = (byte)((crc >> 1) ^ 0x8C);
                }
                else
                {
                    crc >>= 1;
                }
            }
            return crc;
        }
        #endregion
    }
}
