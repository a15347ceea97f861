/*
 * Builds, encodes and decodes the fixed 32-byte frames exchanged over USB with the programmer.
 * Each frame holds a 4-byte trigger, a command byte, a length byte, 24 data bytes and a CRC-16,
 * with multi-byte fields in little-endian order. Outgoing packets are built from a command and
 * payload, get their CRC at once and are turned into bytes by getByteStream. Incoming buffers are
 * parsed field by field, the CRC is recomputed over the parsed content, and error records whether
 * the frame passed the check.
 */
using System;
using System.Linq;

namespace VelvoTra
{
    public class UsbPacket
    {
        public static readonly int USB_PACKET_LENGTH_BYTE = 32;
        public static readonly byte USB_PACKET_DATA_LENGTH_BYTE = 24;
        /// <summary>
        /// Fixed start marker; its bytes are all 0xA5, so byte order does not change it.
        /// </summary>
        public static readonly uint USB_PACKET_TRIGGER = 0xA5A5A5A5;
        public static readonly byte[] USB_PACKET_TRIGGER_BYTES = { 0xA5, 0xA5, 0xA5, 0xA5 };
        public static readonly UInt16 USB_PACKET_CRC16_INITIAL_VALUE = 0xFFFF;

        //Usb command constants for local program
        public enum enum_programmerUsbCommand : byte
        {
            PROGRAMMER_USB_COMMAND_SEND_CONF_IR_GET_REPLY = 0x01,
            PROGRAMMER_USB_COMMAND_GET_SW_HW_SERIAL = 0x02,
            PROGRAMMER_USB_COMMAND_CMD_NOT_KNOWN_ERROR = 0xFE,
            PROGRAMMER_USB_COMMAND_IRREC_TIMEOUT_ERROR = 0xFF
        };

        /* USB Transfer Protocol PC -> Programmer
         * 
         * LSB                             <-                              MSB
         * [ TRIGGER ][ USB/PController command ][ data length ][ data ][ CRC-16 ]
         *        4B             1B                      1B           24B       2B
        */
        public uint trigger;
        /// <summary>
        /// Any byte is accepted when parsing, so this may hold a value that is not one of the enum
        /// members.
        /// </summary>
        public enum_programmerUsbCommand usbCommand;
        /// <summary>
        /// Counts the meaningful bytes in data; the array itself always holds 24 bytes.
        /// </summary>
        public byte dataLength;
        public byte[] data;
        public UInt16 crc16;

        /// <summary>
        /// False for packets built locally; set by the parsing constructor when the trigger or the
        /// CRC does not match.
        /// </summary>
        public bool error;

        public UsbPacket()
        { 
            //Holt den Speicher für das Packet von .net und initialisiert ihn mit 0
            this.data = new byte[USB_PACKET_DATA_LENGTH_BYTE];
            this.error = false;
        }

        //Wird vom PC zu suchen und zu senden benutzt
        public UsbPacket(enum_programmerUsbCommand usbCommand, byte dataLength, byte[] data)
        {
            this.trigger = USB_PACKET_TRIGGER;
            this.usbCommand = usbCommand;
            this.dataLength = dataLength;
            this.data = new byte[USB_PACKET_DATA_LENGTH_BYTE];
            for (int index = 0; index < dataLength; index++)
                this.data[index] = data[index];
            
            //Fill "rest" of the array with 0
            for (int index = dataLength; index < USB_PACKET_DATA_LENGTH_BYTE; index++)
                this.data[index] = 0;

            // Computed last, because the CRC covers the command, the length and all 24 data bytes,
            // including the zero padding.
            this.calculateCrc16();
            this.error = false;
        }

        /// <summary>
        /// The buffer must hold at least 32 bytes; all 24 data bytes are read whatever dataLength
        /// says, and dataLength itself is not checked.
        /// </summary>
        public UsbPacket(byte[] buffer)
        {
            //Byte and bit orders from STM32 little endian
            int i = 0;
            this.trigger = Convert.ToUInt32((Convert.ToUInt32(buffer[i++]) & 0xFF) |
                                            ((Convert.ToUInt32(buffer[i++]) & 0xFF) << 8) |
                                            ((Convert.ToUInt32(buffer[i++]) & 0xFF) << 16) |
                                            ((Convert.ToUInt32(buffer[i++]) & 0xFF) << 24));
            this.usbCommand = (enum_programmerUsbCommand)Convert.ToByte(buffer[i++] & 0xFF);
            this.dataLength = Convert.ToByte(buffer[i++] & 0xFF);
            this.data = new byte[USB_PACKET_DATA_LENGTH_BYTE];
            for (int index = 0; index < USB_PACKET_DATA_LENGTH_BYTE; index++)
                this.data[index] = Convert.ToByte(buffer[i++] & 0xFF);

            // The received CRC is kept in a local because calculateCrc16 overwrites the field with
            // the value recomputed from the parsed content.
            UInt16 crc16 = Convert.ToUInt16((Convert.ToUInt16(buffer[i++]) & 0xFF) | (Convert.ToUInt16(buffer[i++]) & 0xFF) << 8);
            this.calculateCrc16();

            //USB Okay?
            if ((crc16 == this.crc16) &&
                (this.trigger == USB_PACKET_TRIGGER))
                this.error = false;
            else
                this.error = true;
        }

        /// <summary>
        /// Output layout: bytes 0 to 3 hold the trigger, 4 the command, 5 the length, 6 to 29 the
        /// data and 30 to 31 the CRC; a CRC of 0x1234 puts 0x34 at index 30 and 0x12 at index 31.
        /// </summary>
        public byte[] getByteStream()
        {
            //Byte and bit orders from STM32 little endian
            byte[] buffer = new byte[USB_PACKET_LENGTH_BYTE];
            int i = 0;

            buffer[i++] = Convert.ToByte((this.trigger >> 0) & 0xFF);
            buffer[i++] = Convert.ToByte((this.trigger >> 8) & 0xFF);
            buffer[i++] = Convert.ToByte((this.trigger >> 16) & 0xFF);
            buffer[i++] = Convert.ToByte((this.trigger >> 24) & 0xFF);

            buffer[i++] = (byte)(this.usbCommand);
            buffer[i++] = this.dataLength;
            for (int index = 0; index < USB_PACKET_DATA_LENGTH_BYTE; index++)
                buffer[i++] = this.data[index];

            buffer[i++] = Convert.ToByte((this.crc16 >> 0) & 0xFF);
            buffer[i++] = Convert.ToByte((this.crc16 >> 8) & 0xFF);

            return buffer;
        }

        /* CRC-16 (based on polynom x^16+x^15+x^2+x^0)
         */
        private void calculateCrc16()
        {
            // The trigger is not part of the checksum, which starts at 0xFFFF and takes the
            // command byte, the length byte and then the data bytes in order.
            this.crc16 = USB_PACKET_CRC16_INITIAL_VALUE;
            crc16 = crc16_update(this.crc16, Convert.ToByte(this.usbCommand));
            crc16 = crc16_update(this.crc16, this.dataLength);
            for (int i = 0; i < USB_PACKET_DATA_LENGTH_BYTE; i++)
            {
                crc16 = crc16_update(this.crc16, this.data[i]);
            }
        }

        /// <summary>
        /// Bitwise reflected CRC step with the constant 0xA001: starting from 0xFFFF, byte 0x01
        /// gives 0xFFFE. Its low bit is 0, so it shifts to 0x7FFF; that low bit is 1, so the next
        /// step gives 0x3FFF ^ 0xA001 = 0x9FFE.
        /// </summary>
        private UInt16 crc16_update(UInt16 crc, byte dataByte)
        {
            crc ^= dataByte;
            for (int i = 0; i < 8; i++)
            {
                if ((crc & 0x0001) == 0x0001)
                    crc = Convert.ToUInt16((crc >> 1) ^ 0xA001);
                else
                    crc >>= 1;
            }

            return crc;
        }
    }
}
