/*
 * Implementers hold a Modbus.BasicDevice and a Modbus.ReportServerID, and provide ReadAllRegs.
 */
namespace MainApp.Forms.ModbusDevices
{
    internal interface IModbusDevice
    {
        Modbus.BasicDevice ModbusDevice { get; set; }
        Modbus.ReportServerID ReportServerID { get; set; }

        void ReadAllRegs();
    }
}
