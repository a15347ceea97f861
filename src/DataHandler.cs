/*
 * Drives a handheld-sender programmer over a serial USB link, where a BackgroundWorker runs one of
 * three tasks: read sender info, read back per-button settings, or write them. Each task is a
 * strict request/answer sequence of configurator telegrams. Each request is wrapped in a USB
 * packet and sent, and the worker thread then blocks on an AutoResetEvent. Meanwhile a one-shot
 * timer repeatedly pulls bytes from the port, hunts for the trigger-byte header, assembles a
 * fixed-length packet in dataPacketBuffer, stores it on the shared Programmer and signals the
 * event. Failures travel as exceptions whose message is a resource key, turned into the status
 * string; completion re-enables buttons and may switch to the preset matching a detected sender
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Timers;
using System.IO.Ports;

namespace VelvoTra
{
    /// <summary>
    /// Three threads share the same Programmer instance: the timer thread writes receiveUsbPacket,
    /// the worker thread reads it after the event fires, and the worker writes the status, version
    /// and progress values.
    /// </summary>
    public class DataHandler
    {
        // window which is controlled
        public MainWindow mainWindow;

        // comport responsible for the USB communication
        public UsbSerCom usbSerCom;

        // programmer holding the current packets, telegrams and status
        public Programmer programmer;

        // receive Buffer for handling incomming data
        public byte[] receiveBuffer;

        // receive timer that checks every interval, if a complete
        // data packet can be retrieved from the connected USB port.
        // The timer runs at interval 5 ms currently
        private System.Timers.Timer receiveTimer;

        // buffer for storing bytes that can form a complete USB packet together  
        public byte[] dataPacketBuffer;
        // amount of bytes in the dataPacketBuffer
        private int bytesInDataPacketBuffer;


        // indicates how many bytes are left in the dataPacketBuffer
        // until it is full 
        private int bytesLeftInDataPacketBuffer
        {
            // Free space is counted against the fixed packet length, not against the 40-byte array
            // size; receiveDataPacketFromUsbSerCom uses it to cap how many bytes it reads in one
            // pass.
            get { return UsbPacket.USB_PACKET_LENGTH_BYTE - bytesInDataPacketBuffer; }
        }

        // indicates if the dataPacketBuffer is currently empty
        private bool isDataPacketBufferEmpty
        {
            get { return bytesInDataPacketBuffer == 0; }
        }

        // indicates if the dataPacketBuffer is currently full
        private bool isDataPacketBufferFull
        {
            get { return bytesInDataPacketBuffer == UsbPacket.USB_PACKET_LENGTH_BYTE; }
        }

        // method that resets the dataPacketBuffer
        private void resetDataPacketBuffer()
        {
            // Only the count is cleared; old bytes stay in the array and are overwritten as the
            // next packet is assembled.
            bytesInDataPacketBuffer = 0;
        }

        // method for putting one byte at a time into the dataPacketBuffer
        // returns a boolean to indicate if the byte has been successfully
        // put inside the dataPacketBuffer.
        private bool putByteToDataPacketBuffer(byte dataByte)
        {
            // When the packet is already complete the byte is dropped and nothing is overwritten;
            // the callers in this class do not look at the return value.
            if (bytesLeftInDataPacketBuffer == 0) return false;

            dataPacketBuffer[bytesInDataPacketBuffer] = dataByte;
            bytesInDataPacketBuffer++;

            return true;
        }

        // topological length of the receive Buffer in bytes
        private Int16 receiveBufferLength = 40;

        /// <summary>
        /// Hands a completed packet from the timer thread to the worker thread. Being auto-reset,
        /// each Set releases one WaitOne, and a Set that comes before anyone waits stays pending,
        /// so the next wait returns at once.
        /// </summary>
        private AutoResetEvent usbPacketReceivedEvent = new AutoResetEvent(false);

        // CONSTRUCTOR
        // fill all class internal members with appropriate values
        public DataHandler(MainWindow mainWindow)
        {
            // set mainWindow pointer
            this.mainWindow = mainWindow;

            // create usbSerCom instance
            this.usbSerCom = new UsbSerCom(this);

            // create Programmer instance
            this.programmer = new Programmer();

                       
            // create receive timer
            this.receiveTimer = new System.Timers.Timer();
            // AutoReset false makes Elapsed fire once per Start. The handler restarts the timer
            // itself at its end, so two receive passes never run at the same time. Enabled false
            // means nothing is polled until startReceiving is called.
            this.receiveTimer.Interval = UsbSerCom.TIMER_INTERVAL;
            this.receiveTimer.AutoReset = false;
            this.receiveTimer.Enabled = false;
            this.receiveTimer.Elapsed += new ElapsedEventHandler(receiveTimer_Elapsed);

            // create receive Buffer
            this.receiveBuffer = new byte[receiveBufferLength];

            // create USB data packet buffer
            this.dataPacketBuffer = new byte[receiveBufferLength];

            // create work to do in background
            this.communicationWorker = new BackgroundWorker();
            // ReportProgress throws unless this is enabled, and all three tasks call it.
            this.communicationWorker.WorkerReportsProgress = true;
            this.communicationWorker.DoWork += new DoWorkEventHandler(communicationWorker_DoWork);
            this.communicationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(communicationWorker_RunWorkerCompleted);
            this.communicationWorker.ProgressChanged += new ProgressChangedEventHandler(communicationWorker_ProgressChanged);
            
            
            
        }


        /// <summary>
        /// One polling pass. When a full packet has been assembled, it becomes
        /// programmer.receiveUsbPacket and the waiting worker is woken. An exception from the port
        /// read is ignored here, and the timer is started again in every case.
        /// </summary>
        private void receiveTimer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                if (receiveDataPacketFromUsbSerCom())
                {
                    // The packet is built before the count is reset and before Set, so when the
                    // worker wakes, receiveUsbPacket already refers to this packet.
                    programmer.receiveUsbPacket = new UsbPacket(dataPacketBuffer);                   
                     // empty the data packet buffer
                    resetDataPacketBuffer();
                    usbPacketReceivedEvent.Set();
                }
             }
            catch (Exception)
            {
            }
            // start the interrupt timer again (causes the timer to execute the function)
            receiveTimer.Start();
        }

        /// <summary>
        /// Clearing the count first discards any partial packet left from an earlier exchange. If
        /// the port is closed the timer stays off, no packet can arrive, and the next wait ends
        /// with the USB timeout key.
        /// </summary>
        public void startReceiving()
        {
            resetDataPacketBuffer();
            if (usbSerCom.comPort.IsOpen) receiveTimer.Start();
        }

        public void stopReceiving()
        {
            // Tasks call this on both success and failure paths once their exchange is over.
            receiveTimer.Stop();
        }

        /// <summary>
        /// The tasks report progress through this same field, so it must be the worker that runs
        /// them.
        /// </summary>
        public BackgroundWorker communicationWorker;

        /// <summary>
        /// Blocks the worker for at most USB_COMMUNICATION_RECEIVE_TIMEOUT_MS, then checks the
        /// answer in layers: the USB packet error flag, a programmer-reported IR receive timeout,
        /// then the configurator telegram parsed from the payload and its own error flag. Each
        /// failure throws with a resource key as its message, which the task catch blocks turn into
        /// programStatusString. On success, programmer.receiveIrTelegram holds the parsed answer
        /// for the caller to read.
        /// </summary>
        void waitForUsbPacketAndCheckAllGood()
        {
            // wait for the USB packet
            if (!usbPacketReceivedEvent.WaitOne(UsbSerCom.USB_COMMUNICATION_RECEIVE_TIMEOUT_MS))
                throw new Exception("text_programFailedUsbTimeout");
            // check for errors
            if (programmer.receiveUsbPacket.error)
                throw new Exception("text_programFailedUsbCrcError");

            // An IR receive timeout on the programmer side arrives as a packet with this command
            // code rather than as a missing packet.
            if (programmer.receiveUsbPacket.usbCommand == UsbPacket.enum_programmerUsbCommand.PROGRAMMER_USB_COMMAND_IRREC_TIMEOUT_ERROR)
                throw new Exception("text_programFailedIrTimeout");

            // Reached only when the USB layer is fine; the tasks afterwards read the data8,
            // data16, data32 or data fields of this telegram.
            programmer.receiveIrTelegram = new ConfiguratorTelegram(programmer.receiveUsbPacket.data);

            if (programmer.receiveIrTelegram.error)
                throw new Exception("text_programFailedIrCrcError");
        }

        /// <summary>
        /// Used for commands answered only with a status. Read commands call
        /// waitForUsbPacketAndCheckAllGood directly, so the status of their answer is not checked.
        /// </summary>
        void waitForUsbPacketAndCheckAllGoodAndAnswerOk()
        {
            waitForUsbPacketAndCheckAllGood();

            if (programmer.receiveIrTelegram.status != ConfiguratorTelegram.enum_configuratorStatusAnswer.CONFIGURATOR_STATUS_OK)
                throw new Exception("text_programFailedStatusAnswerError");
        }

        /// <summary>
        /// Wraps one configurator telegram in a SEND_CONF_IR_GET_REPLY USB packet and sends it. The telegram
        /// and packet are kept on programmer so the UI and later code can see what was sent last.
        /// </summary>
        void sendTelegram(ConfiguratorTelegram telegram)
        {
            programmer.sendIrTelegram = telegram;
            // The payload length is always the full telegram length. Each call here is paired with
            // exactly one wait in the tasks, matching the one reply this command asks for.
            programmer.sendUsbPacket = new UsbPacket(UsbPacket.enum_programmerUsbCommand.PROGRAMMER_USB_COMMAND_SEND_CONF_IR_GET_REPLY,
                                                                         ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_LENGTH_BYTE,
                                                                         programmer.sendIrTelegram.getByteStream());
            Thread.Sleep(UsbSerCom.TIMER_INTERVAL); // IR telegram sending with relatively minimum USB polling intervall

            // Send current USB packet
            sendUsbDataPacket();
        }
       

        // Enumeration for feeding the communication worker
        // with a task to do.
        public enum enum_communicationWorkerTask : byte
        {
            /// <summary>
            /// Element 0 of the DoWork argument list is unboxed into this enum, so it must be boxed
            /// as this enum or as its underlying byte.
            /// </summary>
            CWTASK_PROGRAM = 0,
            CWTASK_GET_HANDSENDER_PROTOCOL = 1,
            CWTASK_GET_HANDSENDER_INFO = 2,
        }

        /// <summary>
        /// Writes the current preset into the sender. It first runs the info task, which throws on
        /// an unknown, mismatched or test sender, so nothing is written unless the sender matches
        /// the preset type. Then, per button: choose the button, write interfaces, write IR data
        /// and the optional IR preamble, write RF data and the optional RF preamble, then save and
        /// end the button; finally EXIT. Each step waits for an OK status, and the first failure
        /// aborts the rest.
        /// </summary>
        void cwtask_program(object sender, DoWorkEventArgs e)
        {
            // before program the Infos have to be read out of the Handsender
            // due to its serial number which have to be send to allow to writer
            // parameter
            try
            {
                // The info task stops receiving when it finishes, which is why startReceiving is
                // called again before the button loop.
                cwtask_getHandsenderInfo(sender, e);

                Handsender actualHandsender = programmer.currentPreset.handsender;
                int progressValue = 0;
                // There are three progress steps per button plus one spare, using integer
                // division. With 2 buttons the step is 100 / 7 = 14, reaching 84 after the loop
                // before the final jump to 100. With no buttons the divisor is 1 and the loop does
                // not run.
                int progressStep = 100 / ((programmer.currentPreset.presetButtonConfigList.Count) * 3 + 1); 

                communicationWorker.ReportProgress(progressValue);

                programmer.programStatusString = Application.Current.Resources["text_programRunning"] as string;
              
                startReceiving();

                foreach (PresetButtonConfig presetButtonConfig in programmer.currentPreset.presetButtonConfigList)
                {
                    byte[] data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                    Protocol protocolIr = null;
                    Protocol protocolRf = null;

                    // The IR and RF blocks follow the sender's capabilities, not the button's own
                    // flags; the button flags only decide the interfaces byte sent further down.
                    if (actualHandsender.irInterface)
                    {
                        PresetSEConfig presetSeConfigIr = presetButtonConfig.selectedPresetSeConfigIr;

                        // The protocol is looked up by id in the whole archive. generateDataIr is
                        // given the configured address and IR channel before irParameter bytes are
                        // copied into telegrams below. protocolIr stays null when the sender has
                        // no IR interface.
                        protocolIr = mainWindow.dataArchive.protocolListAll.Where(proto => proto.id == presetSeConfigIr.irProtocolId).FirstOrDefault();

                        TelegramAddressRealData currentTelegramAddressRealData = new TelegramAddressRealData(presetSeConfigIr.address, presetButtonConfig.channelIr);

                        protocolIr.generateDataIr(currentTelegramAddressRealData);
                    }

                    if (actualHandsender.rfInterface)
                    {
                        PresetSEConfig presetSeConfigRf = presetButtonConfig.selectedPresetSeConfigRf;

                        // The RF counterpart: lookup by rfProtocolId, then generateDataRf with the
                        // address and RF channel, before rfParameter bytes are copied below.
                        protocolRf = mainWindow.dataArchive.protocolListAll.Where(proto => proto.id == presetSeConfigRf.rfProtocolId).FirstOrDefault();

                        TelegramAddressRealData currentTelegramAddressRealData = new TelegramAddressRealData(presetSeConfigRf.address, presetButtonConfig.channelRf);

                        protocolRf.generateDataRf(currentTelegramAddressRealData);
                    }

                    // button number
                    sendTelegram(new ConfiguratorTelegram(
                                                              ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_CHOOSE_BUTTON,
                                                              (byte)presetButtonConfig.buttonNumber,
                                                              (byte)0));
                    waitForUsbPacketAndCheckAllGoodAndAnswerOk();                   
                    //
                    progressValue += progressStep;
                    // First of the three per-button progress steps.
                    communicationWorker.ReportProgress(progressValue);


                    // interfaces
                    data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                    // Two flags map to one of four interface codes: both set gives RFIR, neither
                    // gives OFF.
                    if (presetButtonConfig.irInterface && presetButtonConfig.rfInterface) data[0] = Protocol.SEND_INTERFACE_RFIR;
                    else if (presetButtonConfig.irInterface) data[0] = Protocol.SEND_INTERFACE_IR;
                    else if (presetButtonConfig.rfInterface) data[0] = Protocol.SEND_INTERFACE_RF;
                    else data[0] = Protocol.SEND_INTERFACE_OFF;
                    sendTelegram(new ConfiguratorTelegram(
                                                             ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                                             (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_INTERFACES,
                                                             data));
                    waitForUsbPacketAndCheckAllGoodAndAnswerOk();


                    if (actualHandsender.irInterface)
                    {
                        // ir parameter part 1
                        data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                        // A fresh zeroed array is used each time, and at most the telegram data
                        // length is copied. A parameter array shorter than the data field leaves
                        // the tail zero; a longer one is cut off.
                        Array.Copy(protocolIr.irParameter.data, data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolIr.irParameter.data.Length));
                        sendTelegram(new ConfiguratorTelegram(
                                                                 ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                                                 (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_PACKET_IR,
                                                                 data));
                        waitForUsbPacketAndCheckAllGoodAndAnswerOk();



                        // ir parameter part 2 (always needed but last part depends on preamble number of bits)
                        if (protocolIr.irParameter.preambleNumberBits != 0)
                        {
                            // The IR preamble telegram is written only when the IR preamble bit
                            // count is non-zero; the RF block below makes the same test on a byte
                            // count.
                            data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                            Array.Copy(protocolIr.irParameter.preambleData, data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolIr.irParameter.preambleData.Length));
                            sendTelegram(new ConfiguratorTelegram(
                                                                     ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                                                     (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PREAMBLE_PACKET_CMD_IR,
                                                                     data));
                            waitForUsbPacketAndCheckAllGoodAndAnswerOk();
                        }

                    }
                    //
                    progressValue += progressStep;
                    // This second step is reported even when the sender has no IR interface, so
                    // every button still counts three steps.
                    communicationWorker.ReportProgress(progressValue);

                    if (actualHandsender.rfInterface)
                    {
                        // rf parameter part 1
                        data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                        // Same copy rule as for IR: up to the telegram data length, zero-padded.
                        Array.Copy(protocolRf.rfParameter.data, data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolRf.rfParameter.data.Length));
                        sendTelegram(new ConfiguratorTelegram(
                                                                 ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                                                 (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_PACKET_RF,
                                                                 data));
                        waitForUsbPacketAndCheckAllGoodAndAnswerOk();



                        // rf parameter part 2 (always needed but last part depends on preamble number of bits)
                        if (protocolRf.rfParameter.preambleNumberBytes != 0)
                        {
                            data = new byte[ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE];
                            Array.Copy(protocolRf.rfParameter.preambleData, data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolRf.rfParameter.preambleData.Length));
                            sendTelegram(new ConfiguratorTelegram(
                                                                     ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_WRITE,
                                                                     (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PREAMBLE_PACKET_CMD_RF,
                                                                     data));
                            waitForUsbPacketAndCheckAllGoodAndAnswerOk();
                        }

                    }

                    // propa save and end of button
                    sendTelegram(new ConfiguratorTelegram(
                                                              ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_SAVE_END_BUTTON,
                                                              (byte)presetButtonConfig.buttonNumber,
                                                              (byte)0));
                    // Saving ends this button's session; the next iteration opens a new one with
                    // CHOOSE_BUTTON.
                    waitForUsbPacketAndCheckAllGoodAndAnswerOk();
                    //
                    progressValue += progressStep;
                    communicationWorker.ReportProgress(progressValue);
                }

                // end communication with handsender
                sendTelegram(new ConfiguratorTelegram(
                                                               ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_EXIT,
                                                               0,
                                                               (byte)0));
                // EXIT closes the configurator session after all buttons; success is reported only
                // after its OK answer.
                waitForUsbPacketAndCheckAllGoodAndAnswerOk();

                programmer.programStatusString = Application.Current.Resources["text_programSuccessful"] as string;

                communicationWorker.ReportProgress(100);
                stopReceiving();
            }
            catch(Exception programException)
            {
                // The exception message is used as a resource key; the keys thrown in this class
                // map to localized texts. Reception is stopped and the exception rethrown, which
                // communicationWorker_DoWork then catches.
                programmer.programStatusString = Application.Current.Resources[programException.Message] as string;
                stopReceiving();
                throw programException;
            }
            
        }
        /// <summary>
        /// Reads each button's settings back into the current preset. It runs the info task first,
        /// then per button: choose the button, read interfaces, IR protocol version and parameters,
        /// RF telegram number and parameters, then discard and end the button. The archive Protocol
        /// objects found by the lookups get their parameter arrays overwritten with the bytes read
        /// back. The address decoded from them selects the preset's SE config. Four progress steps
        /// per button: 2 buttons give a step of 100 / 9 = 11.
        /// </summary>
        void cwtask_getHandsenderProtocol(object sender, DoWorkEventArgs e)
        {
            // before read out the parameters the Infos have to be read out of the Handsender
            // which have to be send to the writer
            try
            {
                cwtask_getHandsenderInfo(sender, e);

                Handsender actualHandsender = programmer.currentPreset.handsender;
                int progressValue = 0;
                int progressStep = 100 / ((programmer.currentPreset.presetButtonConfigList.Count) * 4 + 1); 

                communicationWorker.ReportProgress(progressValue);

                programmer.programStatusString = Application.Current.Resources["text_programReadRunning"] as string;
                
                startReceiving();

                foreach (PresetButtonConfig presetButtonConfig in programmer.currentPreset.presetButtonConfigList)
                {

                    Protocol protocolIr = null;
                    Protocol protocolRf = null;
                    
                    // propa choose button
                    sendTelegram(new ConfiguratorTelegram(
                                                               ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_CHOOSE_BUTTON,
                                                               (byte)presetButtonConfig.buttonNumber,
                                                               (byte)0));
                    waitForUsbPacketAndCheckAllGoodAndAnswerOk();
                    //
                    progressValue += progressStep;
                    communicationWorker.ReportProgress(progressValue);

                    // interfaces
                    sendTelegram(new ConfiguratorTelegram(
                                                              ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                              (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_INTERFACES,
                                                              (byte)0));
                    // A read answer carries a value, so only the transport and CRC checks apply,
                    // not the OK status.
                    waitForUsbPacketAndCheckAllGood();
                    // data8 is compared with each code separately; a value matching none of the
                    // four leaves the button's interface flags as they were.
                    if (programmer.receiveIrTelegram.data8 == Protocol.SEND_INTERFACE_IR)
                    {
                        presetButtonConfig.irInterface = true;
                        presetButtonConfig.rfInterface = false;
                    }
                    if (programmer.receiveIrTelegram.data8 == Protocol.SEND_INTERFACE_RF)
                    {
                        presetButtonConfig.irInterface = false;
                        presetButtonConfig.rfInterface = true;
                    }
                    if (programmer.receiveIrTelegram.data8 == Protocol.SEND_INTERFACE_RFIR)
                    {
                        presetButtonConfig.irInterface = true;
                        presetButtonConfig.rfInterface = true;
                    }
                    if (programmer.receiveIrTelegram.data8 == Protocol.SEND_INTERFACE_OFF)
                    {
                        presetButtonConfig.irInterface = false;
                        presetButtonConfig.rfInterface = false;
                    }
                    //
                    progressValue += progressStep;
                    communicationWorker.ReportProgress(progressValue);

                    // Both start default-constructed, so the RF block below can subtract the IR
                    // value even when the IR block is skipped.
                    TelegramAddressRealData currentTelegramAddressRealDataIr = new TelegramAddressRealData();
                    TelegramAddressRealData currentTelegramAddressRealDataRf = new TelegramAddressRealData();

                   
                    
                    if (actualHandsender.irInterface)
                    {
                        // ir protocol version
                        sendTelegram(new ConfiguratorTelegram(
                                                                  ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                  (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PROTOCOL_VERSION_IR,
                                                                  (byte)0));
                        waitForUsbPacketAndCheckAllGood();
                        
                        // The first archive protocol able to send IR whose version equals the
                        // reported 16-bit value is taken. Its version then decides irTypeCarrier:
                        // any of the three CARRIER versions sets it, and every other version
                        // clears it.
                        protocolIr = mainWindow.dataArchive.protocolListAll.Where(proto => (proto.sendInterface == Protocol.SEND_INTERFACE_IR || proto.sendInterface == Protocol.SEND_INTERFACE_RFIR) &&
                                                                                           proto.irParameter.protocolVersion == programmer.receiveIrTelegram.data16).FirstOrDefault();

                        // determine the carrier type from the protocolVersion
                        if (protocolIr.irParameter.protocolVersion == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_IRS ||
                            protocolIr.irParameter.protocolVersion == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_16_TELEGRAMS_IRS ||
                            protocolIr.irParameter.protocolVersion == (ushort)Protocol.PROTOCOL_ID.PROTOCOL_VERSION_ID_IR_CARRIER_160MS_BURST_IRS) presetButtonConfig.irTypeCarrier = true;
                        else presetButtonConfig.irTypeCarrier = false;
                        


                        // ir parameter part 1
                        sendTelegram(new ConfiguratorTelegram(
                                                                  ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                  (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_PACKET_IR,
                                                                  (byte)0));
                        waitForUsbPacketAndCheckAllGood();
                        // The bytes are copied into the archive Protocol's own irParameter.data,
                        // up to the telegram data length, so the shared protocol object now
                        // carries the values read from the sender.
                        Array.Copy(programmer.receiveIrTelegram.data, protocolIr.irParameter.data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolIr.irParameter.data.Length));

                        

                        // ir parameter part 2 (always needed but last part depends on preamble number of bits)
                        if (protocolIr.irParameter.preambleNumberBits != 0)
                        {
                            sendTelegram(new ConfiguratorTelegram(
                                                                      ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                      (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PREAMBLE_PACKET_CMD_IR,
                                                                      (byte)0));
                            waitForUsbPacketAndCheckAllGood();
                            Array.Copy(programmer.receiveIrTelegram.data, protocolIr.irParameter.preambleData, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolIr.irParameter.preambleData.Length));
                       
                        }
                        
                        // determination of the address and data
                        currentTelegramAddressRealDataIr = protocolIr.getAddressRealDataIr();
                        // The SE config is chosen by decoded address alone. Its protocol id must
                        // then equal the id of the protocol read back, otherwise the task fails
                        // with the status-answer error key.
                        presetButtonConfig.selectedPresetSeConfigIr = programmer.currentPreset.presetSEConfigList.Where(psec => psec.address == currentTelegramAddressRealDataIr.address).FirstOrDefault();

                        // check if the protocol of the found configuration matches the read protocol
                        if (presetButtonConfig.selectedPresetSeConfigIr.irProtocolId != protocolIr.id)
                            throw new Exception("text_programFailedStatusAnswerError");

                        // The decoded real data becomes the button's IR channel.
                        presetButtonConfig.channelIr = currentTelegramAddressRealDataIr.realData;
                    }

                    if (actualHandsender.rfInterface)
                    {
                        // rf data telegram number
                        sendTelegram(new ConfiguratorTelegram(
                                                                  ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                  (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_TELEGRAM_NUMBER_RF,
                                                                  (byte)0));
                        waitForUsbPacketAndCheckAllGood();

                        // RF protocols are identified by their data telegram number instead of a
                        // version, again limited to protocols able to send RF.
                        protocolRf = mainWindow.dataArchive.protocolListAll.Where(proto => (proto.sendInterface == Protocol.SEND_INTERFACE_RF || proto.sendInterface == Protocol.SEND_INTERFACE_RFIR) &&
                                                                                              proto.rfParameter.dataTelegramNumber == programmer.receiveIrTelegram.data16).FirstOrDefault();

                        // rf parameter part 1
                        sendTelegram(new ConfiguratorTelegram(
                                                                  ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                  (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_DATA_PACKET_RF,
                                                                  (byte)0));
                        waitForUsbPacketAndCheckAllGood();
                        // Same copy into the shared archive object as for IR, up to the telegram
                        // data length.
                        Array.Copy(programmer.receiveIrTelegram.data, protocolRf.rfParameter.data, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolRf.rfParameter.data.Length));

                        // rf parameter part 2 (always needed but last part depends on preamble number of bytes)
                        if (protocolRf.rfParameter.preambleNumberBytes != 0)
                        {
                            sendTelegram(new ConfiguratorTelegram(
                                                                      ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_READ,
                                                                      (byte)eget.PropaMemory.enum_propaMemoryIndex.PROPA_MEM_PREAMBLE_PACKET_CMD_RF,
                                                                      (byte)0));
                            waitForUsbPacketAndCheckAllGood();
                            Array.Copy(programmer.receiveIrTelegram.data, protocolRf.rfParameter.preambleData, Math.Min(ConfiguratorTelegram.CONFIGURATOR_TELEGRAM_DATA_LENGTH_BYTE, protocolRf.rfParameter.preambleData.Length));
                        }

                        // determination of the address and data
                        currentTelegramAddressRealDataRf = protocolRf.getAddressRealDataRf();
                        presetButtonConfig.selectedPresetSeConfigRf = programmer.currentPreset.presetSEConfigList.Where(psec => psec.address == currentTelegramAddressRealDataRf.address).FirstOrDefault();

                        // check if the protocol of the found configuration matches the read protocol
                        if (presetButtonConfig.selectedPresetSeConfigRf.rfProtocolId != protocolRf.id)
                            throw new Exception("text_programFailedStatusAnswerError");

                        // This is the RF channel relative to the IR one: IR realData 5 and RF
                        // realData 12 give 7. Without an IR interface, the IR side is the
                        // default-constructed value set before the IR block.
                        presetButtonConfig.linkChannelOffset = (int)(currentTelegramAddressRealDataRf.realData - currentTelegramAddressRealDataIr.realData);
                        presetButtonConfig.channelRf = currentTelegramAddressRealDataRf.realData;
                    }
                    //
                    progressValue += progressStep;
                    // Covers the IR/RF read step, reported whether or not either block ran.
                    communicationWorker.ReportProgress(progressValue);


                    // propa discard and end of button
                    sendTelegram(new ConfiguratorTelegram(
                                                              ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_PROPA_DISCARD_END_BUTTON,
                                                              (byte)presetButtonConfig.buttonNumber,
                                                              (byte)0));
                    // Ends the button with DISCARD, where cwtask_program ends with SAVE.
                    waitForUsbPacketAndCheckAllGoodAndAnswerOk();
                    //
                    progressValue += progressStep;
                    communicationWorker.ReportProgress(progressValue);
                }

                programmer.programStatusString = Application.Current.Resources["text_programReadSuccessful"] as string;
                communicationWorker.ReportProgress(100);
                stopReceiving();
            }
            catch (Exception programException)
            {
                programmer.programStatusString = Application.Current.Resources[programException.Message] as string;
                stopReceiving();
                throw programException;
            }
            
        }

        /// <summary>
        /// Reads sender type, software revision, hardware revision and serial number with four
        /// GLOPA reads, filling the programmer's display fields and reporting 25/50/75/100.
        /// e.Result starts at 0 and becomes the detected type only when the sender is known but
        /// differs from the preset's type; the completion handler uses it to switch presets. The
        /// other two tasks run this first, and its exceptions abort them.
        /// </summary>
        void cwtask_getHandsenderInfo(object sender, DoWorkEventArgs e)
        {
            startReceiving();
            UInt16 returnValue = 0;
            // Set before anything can throw, so the completion handler's cast finds a UInt16 even
            // when a later step fails.
            e.Result = returnValue;

            try
            {
                bool handsenderTypeWrong = false;
                bool testHandsenderInProduction = false;

                communicationWorker.ReportProgress(0);

                programmer.programStatusString = Application.Current.Resources["text_programReadInfo"] as string;

                sendTelegram(new ConfiguratorTelegram(
                                                          ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_GLOPA_READ,
                                                          (byte)eget.PropaMemory.enum_propaMemoryIndex.GLOBAL_TYPE_USERDEV,
                                                          (byte)0));
                waitForUsbPacketAndCheckAllGood();

               // The 16-bit type is looked up in the archive; null means the sender type is
               // unknown.
               Handsender handsender =  mainWindow.dataArchive.handsenderListAll.Where(hs => hs.type == programmer.receiveIrTelegram.data16).FirstOrDefault();

                // Test Handsender types, which are not allowed to program with the programmer
               if (programmer.receiveIrTelegram.data16 == (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IR_6_TEST ||
                   programmer.receiveIrTelegram.data16 == (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_IR_RF_6_TEST ||
                   programmer.receiveIrTelegram.data16 == (ushort)Handsender.HANDSENDER_TYPE.GLOBAL_SENDER_TYPE_HS_MN_922_IR_RF_6_TEST)
               {
                   // Test senders are only flagged here. The throw waits until all info has been
                   // read, so type, versions and serial still appear.
                   testHandsenderInProduction = true;
               }

               if (handsender == null)
               {
                   // Test senders get no warning box; they get the test-sender key at the end
                   // instead. The raw type is then shown in hex: 0x2A gives "2a", padded to
                   // "002a", giving "0x002a".
                   if (!testHandsenderInProduction) MessageBox.Show(Application.Current.Resources["text_handsenderNotKnown"] as string,
                                 Application.Current.Resources["text_error"] as string, MessageBoxButton.OK, MessageBoxImage.Warning);
                   // convert UINT16 into 0xXXXX form
                   programmer.programCurrentSenderType = "0x" + Convert.ToString((Int16)(programmer.receiveIrTelegram.data16), 16).PadLeft(4, '0');
                   handsenderTypeWrong = true;
               }
               else if (handsender.type != programmer.currentPreset.handsenderType)
               {
                   // For a known sender of another type, returnValue carries its type for the
                   // completion handler, and the task still fails with the wrong-sender key.
                   handsenderTypeWrong = true;
                   returnValue = handsender.type;
                   programmer.programCurrentSenderType = handsender.name;
               }
               else
               {
                   programmer.programCurrentSenderType = handsender.name;
               }
               

               communicationWorker.ReportProgress(25);

                sendTelegram(new ConfiguratorTelegram(
                                                          ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_GLOPA_READ,
                                                          (byte)eget.PropaMemory.enum_propaMemoryIndex.GLOBAL_SOFTWARE_REVISION,
                                                          (byte)0));
                waitForUsbPacketAndCheckAllGood();
                programmer.programCurrentSoftwareVersion = Programmer.getSoftHardWareVersionFromUInt16(programmer.receiveIrTelegram.data16);

               communicationWorker.ReportProgress(50);

                sendTelegram(new ConfiguratorTelegram(
                                                          ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_GLOPA_READ,
                                                          (byte)eget.PropaMemory.enum_propaMemoryIndex.GLOBAL_HARDWARE_REVISION,
                                                          (byte)0));
                waitForUsbPacketAndCheckAllGood();
                programmer.programCurrentHardwareVersion = Programmer.getSoftHardWareVersionFromUInt16(programmer.receiveIrTelegram.data16);

               communicationWorker.ReportProgress(75);

                sendTelegram(new ConfiguratorTelegram(
                                                         ConfiguratorTelegram.enum_configuratorCommand.CONFIGURATOR_CMD_GLOPA_READ,
                                                         (byte)eget.PropaMemory.enum_propaMemoryIndex.GLOBAL_SERIAL_NUMBER,
                                                         (byte)0));
                waitForUsbPacketAndCheckAllGood();
                // The 32-bit serial number is shown in decimal.
                programmer.programCurrentSerialNumber = Convert.ToString(programmer.receiveIrTelegram.data32);

                programmer.programStatusString = Application.Current.Resources["text_programReadInfoSuccessful"] as string;
                communicationWorker.ReportProgress(100);

                // Written again after all reads, now holding the detected type if it differed.
                e.Result = returnValue;

                // The test-sender check comes first, so its message wins when both flags are set.
                if (testHandsenderInProduction) throw new Exception("text_programFailedTestHandsenderInProduction");
                if (handsenderTypeWrong) throw new Exception("text_programFailedWrongHandsender");
                
               
            }
            catch (Exception programException)
            {
                programmer.programStatusString = Application.Current.Resources[programException.Message] as string;
                stopReceiving();
                throw programException;
            }
            // On success reception stops here; on failure the catch block has already stopped it.
            stopReceiving();
        }

        
        /// <summary>
        /// Unpacks the argument list (the task at index 0, the Preset at index 1), stores the
        /// preset as programmer.currentPreset for the tasks, and runs the chosen task. Each task's
        /// exception is caught and dropped here after the task has written its message to
        /// programStatusString. The worker therefore completes without an error, and e.Result can
        /// still be read in the completion handler.
        /// </summary>
        void communicationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // determine which enumeration should be executed
            enum_communicationWorkerTask cwTask;
            List<Object> DoWorkArguments = e.Argument as List<Object>;

            

            // retrieve strings from argument and assign them to 
            // the respective class or global variables

            // retrieve different information from the argument list
            // first the task to execute
            cwTask = (enum_communicationWorkerTask)DoWorkArguments[0];
            // second allways the preset which is currently to work with
            programmer.currentPreset = DoWorkArguments[1] as Preset;    
          
            
            // A task value matching no case does nothing and leaves e.Result unset.
            switch (cwTask)
            { 
                case enum_communicationWorkerTask.CWTASK_PROGRAM :
                    try { cwtask_program(sender, e); } 
                    catch (Exception) { }
                    break;

                case enum_communicationWorkerTask.CWTASK_GET_HANDSENDER_PROTOCOL:
                    try { cwtask_getHandsenderProtocol(sender, e); }
                    catch (Exception) { }
                    break;
                
                case enum_communicationWorkerTask.CWTASK_GET_HANDSENDER_INFO:
                    try { cwtask_getHandsenderInfo(sender, e); }
                    catch (Exception) { }
                    break;
            }
        }

        

        /// <summary>
        /// Runs when a task ends, whether it succeeded or not, and re-enables the three task
        /// buttons.
        /// </summary>
        void communicationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mainWindow.buttonGetHandsenderInfo.IsEnabled = true;
            mainWindow.buttonGetHandsenderProtocol.IsEnabled = true;
            mainWindow.buttonProgramHandsender.IsEnabled = true;
            mainWindow.UpdateLayout();
            
            // Unboxes the UInt16 that cwtask_getHandsenderInfo stored; all three tasks run that
            // method first.
            UInt16 returnValue = (UInt16)e.Result;
            if (returnValue != 0)
            {
                // A non-zero value is a known sender type that differs from the preset. The first
                // preset with that handsenderType is selected in the home list, and the user is
                // told the preset was changed.
                mainWindow.listBoxPresetAllHome.SelectedIndex = mainWindow.dataArchive.presetListAll.IndexOf(mainWindow.dataArchive.presetListAll.Where(pres => pres.handsenderType == returnValue).FirstOrDefault());
                MessageBox.Show(Application.Current.Resources["text_programWrongHandsenderChangedToRightPreset"] as string, Application.Current.Resources["text_programWrongHandsenderChangedToRightPresetHeader"] as string, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                
            }
        }

        void communicationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Values passed to ReportProgress by the tasks go straight to the status bar.
            mainWindow.statusBarProgressBar.Value = e.ProgressPercentage;
        }

        // Method for receiving a USB data packet
        private bool receiveDataPacketFromUsbSerCom()
        {
            // determine how many bytes to receive in order to receive 
            // either all available bytes in the port or maximum as many bytes
            // it takes to form a USB packet
            Int32 bytesToReceiveFromUsb = Math.Min(usbSerCom.BytesToRead, bytesLeftInDataPacketBuffer);
            // receiveBufferIndex walks through the bytes just read. The state machine below
            // continues where the previous pass stopped, using bytesInDataPacketBuffer as the
            // number of header trigger bytes already matched (0 to 3) or, from 4 on, as payload
            // progress.
            Int32 receiveBufferIndex = 0;

            // try to receive data from the com port
            try
            {
                usbSerCom.receive(receiveBuffer, bytesToReceiveFromUsb);
            }
            catch (Exception exc)
            {
                // The exception reaches receiveTimer_Elapsed, which ignores it and keeps polling.
                throw exc;
            }


            // break here in case no bytes were read from the serial port
            if (bytesToReceiveFromUsb > 0)
            {
                // start the data info handling by putting the data bytes
                // into the data packet buffer one by one


                // So far we have received...
                switch (bytesInDataPacketBuffer)
                {
                    // 0 bytes, hence we are looking for the first element
                    // of our trigger bytes
                    case 0:
                        // Skips bytes until the first trigger byte. The post-decrement leaves the
                        // counter at the number of bytes after the match; if nothing matches, the
                        // counter ends at -1 and the pass stores nothing.
                        while (bytesToReceiveFromUsb-- > 0)
                        {
                            if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[0])
                            {
                                putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                                break;
                            }
                            receiveBufferIndex++;
                        }

                        // Example with read bytes [x, T0, T1, T2, T3, p, q]: x is skipped and T0
                        // stored; cases 1 to 3 store T1 to T3, and default leaves p and q for the
                        // copy loop, giving a count of 6.
                        if (bytesToReceiveFromUsb > 0) goto case 1;
                        break;

                    // 1 byte
                    case 1:
                        // The loop repeats only through continue, when a fresh first trigger byte
                        // restarts the header with bytes still left to check.
                        do
                        {
                            bytesToReceiveFromUsb--;
                            if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[1])
                            {
                                putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                                if (bytesToReceiveFromUsb > 0) goto case 2;

                            }
                            else
                            {
                                // Starting with byte 0, or ... 
                                if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[0])
                                {
                                    // Happens with IRON : We should treat it correctly
                                    resetDataPacketBuffer();
                                    // A stray first trigger byte restarts the header at count 1
                                    // instead of being dropped, so a header that starts right
                                    // after a broken one is still found.
                                    putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                                    if (bytesToReceiveFromUsb > 0)
                                    {
                                        continue;
                                    }
                                }
                                // Garbage
                                else
                                {
                                    // Any other mismatch drops the partial header and rescans from
                                    // case 0 with the next byte.
                                    resetDataPacketBuffer();
                                    receiveBufferIndex++;
                                    if (bytesToReceiveFromUsb > 0) goto case 0;
                                }
                            }
                            break;
                        } while (true);
                        break;

                    // 2 bytes
                    case 2:
                        bytesToReceiveFromUsb--;
                        // The third trigger byte is expected here. Recovery works as in case 1,
                        // except that a restart on the first trigger byte jumps back to case 1.
                        if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[2])
                        {
                            putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                            if (bytesToReceiveFromUsb > 0) goto case 3;
                        }
                        else
                        {
                            if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[0])
                            {
                                // Happens with IRON : We should treat it correctly
                                resetDataPacketBuffer();
                                putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                                if (bytesToReceiveFromUsb > 0) goto case 1;
                            }
                            else
                            {
                                resetDataPacketBuffer();
                                receiveBufferIndex++;
                                if (bytesToReceiveFromUsb > 0) goto case 0;
                            }
                        }
                        break;
                    // 3 bytes
                    case 3:
                        bytesToReceiveFromUsb--;
                        // This is the fourth and last trigger byte; once it matches, the header is
                        // complete and further bytes belong to the payload.
                        if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[3])
                        {
                            putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                            if (bytesToReceiveFromUsb > 0) goto default;
                        }
                        else
                        {
                            if (receiveBuffer[receiveBufferIndex] == UsbPacket.USB_PACKET_TRIGGER_BYTES[0])
                            {
                                // Happens with IRON : We should treat it correctly
                                resetDataPacketBuffer();
                                putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                                if (bytesToReceiveFromUsb > 0) goto case 1;
                            }
                            else
                            {
                                resetDataPacketBuffer();
                                receiveBufferIndex++;
                                if (bytesToReceiveFromUsb > 0) goto case 0;
                            }
                        }
                        break;

                    // Packet is complete
                    default:
                        // With four or more bytes stored, no header checks remain and payload
                        // bytes are simply appended below.
                        break;
                }




                // put the remaining bytes that are left over from the USB packets
                // inside to the dataPacketBuffer
                while (bytesToReceiveFromUsb-- > 0)
                {
                    // Appends the rest of this read. The read count was capped at the free space
                    // when the pass started, so these bytes never exceed the packet length.
                    putByteToDataPacketBuffer(receiveBuffer[receiveBufferIndex++]);
                }


            } // end if

            // return a boolean if the packet is full or not
            if (isDataPacketBufferFull) return true;
            else return false;

        } // end method


             // Method for sending a USB data packet
        // with which the data is to be written
        private void sendUsbDataPacket()
        {
            // Always sends the packet that sendTelegram last stored in programmer.sendUsbPacket,
            // in the full fixed packet length.
            usbSerCom.send(programmer.sendUsbPacket.getByteStream(), UsbPacket.USB_PACKET_LENGTH_BYTE);
        }


    } // end class
} // end namespace
