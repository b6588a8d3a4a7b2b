/*
 * Tears down a socket by disconnecting, shutting down both directions, closing and disposing it,
 * ignoring null and swallowing each step's exception.
 */
using System.Net.Sockets;

namespace Common.Net.Extensions;

public static class SocketExtension
{
    public static void SafeClose(this Socket socket)
    {
        if (socket == null) return;
        try { socket.Disconnect(false); } catch { }
        try { socket.Shutdown(SocketShutdown.Both); } catch { }
        try { socket.Close(); } catch { }
        try { socket.Dispose(); } catch { }
    }
}
