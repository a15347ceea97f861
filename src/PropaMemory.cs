using VelvoTra;

namespace eget
{
    /// <summary>
    /// Memory indexes sent as the paid byte of PROPA and GLOPA telegrams. Each takes the id of its
    /// parameter in Parameter, so PROPA_ and GLOBAL_ values may coincide.
    /// </summary>
    public class PropaMemory
    {
        public enum enum_propaMemoryIndex : byte
        {
            PROPA_MEM_INTERFACES = Parameter.enum_protocol_parameterIds.PROPAID_sendInterface,
            PROPA_MEM_PROTOCOL_VERSION_IR = Parameter.enum_protocol_parameterIds.PROPAID_IR_protocolVersion,
            PROPA_MEM_DATA_PACKET_IR = Parameter.enum_protocol_parameterIds.PROPAID_IR_data1,
            PROPA_MEM_PREAMBLE_PACKET_CMD_IR = Parameter.enum_protocol_parameterIds.PROPAID_IR_preambleData1,
            PROPA_MEM_DATA_PACKET_RF = Parameter.enum_protocol_parameterIds.PROPAID_RF_data,
            PROPA_MEM_PREAMBLE_PACKET_CMD_RF = Parameter.enum_protocol_parameterIds.PROPAID_RF_preambleData,
            PROPA_MEM_DATA_TELEGRAM_NUMBER_RF = Parameter.enum_protocol_parameterIds.PROPAID_RF_dataTelegramNumber,

            GLOBAL_TYPE_USERDEV = Parameter.enum_global_parameterIds.GLOPAID_senderType,
            GLOBAL_SOFTWARE_REVISION = Parameter.enum_global_parameterIds.GLOPAID_softwareVersion,
            GLOBAL_HARDWARE_REVISION = Parameter.enum_global_parameterIds.GLOPAID_hardwareVersion,
            GLOBAL_SERIAL_NUMBER = Parameter.enum_global_parameterIds.GLOPAID_serialNumber,
        }
    }
}
