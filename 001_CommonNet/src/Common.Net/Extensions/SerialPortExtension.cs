/*
 * Closes and disposes a serial port, ignoring null and swallowing any exception from either step.
 */
using System.IO.Ports;

namespace Common.Net.Extensions;

public static class SerialPortExtension
{
    public static void SafeClose(this SerialPort serialPort)
    {
        if (serialPort == null) return;
        try { serialPort.Close(); } catch { }
        try { serialPort.Dispose(); } catch { }
    }
}
