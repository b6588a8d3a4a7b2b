/*
 * Closes and then disposes a serial port, swallowing any exception from either step, so callers
 * can release a port that is null, already closed or faulted without a try block of their own.
 */
using System.IO.Ports;

namespace Common.Net.Legacy.Extensions
{
    public static class SerialPortExtension
    {
        /// <summary>
        /// 安全关闭
        /// </summary>
        /// <param name="serialPort"></param>
        public static void SafeClose(this SerialPort serialPort)
        {
            // 断开清理对象
            try
            {
                serialPort?.Close();
            }
            catch
            {
            }
            try
            {
                serialPort?.Dispose();
            }
            catch
            {
            }
        }
    }
}
