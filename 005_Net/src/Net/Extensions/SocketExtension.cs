/*
 * Tears a socket down in order: disconnect, shut down both directions, close, dispose. Each step
 * has its own try so a failure, such as Disconnect on a socket that never connected, does not skip
 * the later steps; a null socket makes every step a no-op.
 */
using System.Net.Sockets;

namespace Common.Net.Legacy.Extensions
{
    public static class SocketExtension
    {
        /// <summary>
        /// 安全关闭
        /// </summary>
        /// <param name="socket"></param>
        public static void SafeClose(this Socket socket)
        {
            // 断开清理对象
            try
            {
                socket?.Disconnect(false);
            }
            catch
            {
            }
            try
            {
                socket?.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            try
            {
                socket?.Close();
            }
            catch
            {
            }
            try
            {
                socket?.Dispose();
            }
            catch
            {
            }
        }
    }
}
