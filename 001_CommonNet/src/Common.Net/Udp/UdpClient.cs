/*
 * Wraps a UDP socket bound to LocalIP; here connecting means binding, and IsConnected is a flag
 * this class sets itself. Sends go to an endpoint given per call. Each received datagram becomes
 * one message, reported with its sender, either from an endless loop on a thread or task or as a
 * single reply. The receive methods return at once unless Connect has bound the socket, while Send
 * binds it on demand.
 */
using Common.Net.Extensions;
using System.Net;
using System.Net.Sockets;

namespace Common.Net.Udp;

public class UdpClient : IDisposable
{
    public System.Action<UdpClient> Connected;
    public System.Action<UdpClient> Disconnected;
    public System.Action<UdpClient, EndPoint, byte[]> Sent;
    public System.Action<UdpClient, EndPoint, byte[]> Received;
    /// <summary>
    /// Set by Connect after a successful bind and cleared by Disconnect; it is not tied to any
    /// remote peer.
    /// </summary>
    public bool IsConnected { get; set; }
    public Guid Id { get; }
    /// <summary>
    /// Local address and port to bind; its address family also picks the socket family.
    /// </summary>
    public IPEndPoint LocalIP { get; set; } = new(IPAddress.Any, 8000);
    public Socket Client { get; set; }
    public int SendTimeout { get; set; } = 10_000;
    public int ReceiveTimeout { get; set; } = 10_000;
    /// <summary>
    /// 8196-byte buffer shared by Receive() and ReceiveAsync(); the other receive methods allocate
    /// their own.
    /// </summary>
    private readonly byte[] _receiveBuffer = new byte[8196];

    public UdpClient()
    {
        Id = Guid.NewGuid();
    }

    public void Connect()
    {
        if (IsConnected) return;
        Client = new(LocalIP.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
        Client.SendTimeout = SendTimeout;
        Client.ReceiveTimeout = ReceiveTimeout;
        try
        {
            // A bind failure, such as the port already being in use, releases the socket and
            // rethrows with IsConnected still false.
            Client.Bind(LocalIP);
        }
        catch
        {
            Client.SafeClose();
            throw;
        }
        IsConnected = true;
        if (IsConnected) Connected?.Invoke(this);
    }

    public async Task ConnectAsync()
        => await Task.Run(Connect);

    public void ConnectAndReceive()
    {
        Connect();
        if (IsConnected)
            new Thread(Receive).Start();
    }

    public async Task ConnectAndReceiveAsync()
    {
        await ConnectAsync();
        if (IsConnected)
            ReceiveAsync();
    }

    public void Disconnect()
    {
        // The flag guard makes Disconnected fire once, however many paths call this.
        if (!IsConnected) return;
        IsConnected = false;
        Client.SafeClose();
        Disconnected?.Invoke(this);
    }

    public async Task DisconnectAsync()
        => await Task.Run(Disconnect);

    public void Dispose()
        => Disconnect();

    public bool Send(byte[] data, EndPoint remoteIp)
    {
        // Binds on demand; the returned value is the bound state, and SendTo errors reach the
        // caller.
        if (!IsConnected) Connect();
        Client.SendTo(data, remoteIp);
        Sent?.Invoke(this, remoteIp, data);
        return IsConnected;
    }

    public async Task<bool> SendAsync(byte[] data, EndPoint remoteIp)
    {
        if (!IsConnected) await ConnectAsync();
        await Client.SendToAsync(data, SocketFlags.None, remoteIp);
        Sent?.Invoke(this, remoteIp, data);
        return IsConnected;
    }

    public void Receive()
    {
        while (true)
        {
            using MemoryStream memoryStream = new();
            // Starts as the local endpoint only to give ReceiveFrom an endpoint of the right
            // address family; after the call it holds the sender.
            EndPoint localIp = LocalIP;
            EndPoint remoteIp = null;
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        Disconnect();
                        return;
                    }
                    // One read takes one whole datagram, so the inner loop always breaks after it.
                    var receivedLength = Client.ReceiveFrom(_receiveBuffer, ref localIp);
                    remoteIp = localIp;
                    memoryStream.Write(_receiveBuffer, 0, receivedLength);
                    break;
                }
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                // ReceiveTimeout passed with no datagram; the loop keeps waiting.
                continue;
            }
            catch
            {
                Disconnect();
                break;
            }
            var result = memoryStream.ToArray();
            Received?.Invoke(this, remoteIp, result);
            // A Received handler that calls Disconnect ends the loop here.
            if (!IsConnected)
            {
                Disconnect();
                break;
            }
        }
    }

    /// <summary>
    /// Same one-datagram framing as Receive(), but any exception disconnects and ends the loop.
    /// </summary>
    public async Task ReceiveAsync()
    {
        while (true)
        {
            using MemoryStream memoryStream = new();
            EndPoint localIp = LocalIP;
            EndPoint remoteIp = null;
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        await DisconnectAsync();
                        return;
                    }
                    // localIp only supplies the address family; the sender comes back in
                    // RemoteEndPoint.
                    var receivedResult = await Client.ReceiveFromAsync(_receiveBuffer, SocketFlags.None, localIp);
                    remoteIp = receivedResult.RemoteEndPoint;
                    await memoryStream.WriteAsync(_receiveBuffer, 0, receivedResult.ReceivedBytes);
                    break;
                }
            }
            catch
            {
                await DisconnectAsync();
                break;
            }
            var result = memoryStream.ToArray();
            Received?.Invoke(this, remoteIp, result);
            if (!IsConnected)
            {
                await DisconnectAsync();
                break;
            }
            remoteIp = null;
        }
    }

    /// <summary>
    /// Receives a single datagram into a buffer of length bytes; the result has that datagram's
    /// size, not necessarily length.
    /// </summary>
    public byte[] Receive(int length)
    {
        var receiveBuffer = new byte[length];
        using MemoryStream memoryStream = new();
        EndPoint localIp = LocalIP;
        EndPoint remoteIp = null;
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    Disconnect();
                    return null;
                }
                int receivedLength = Client.ReceiveFrom(receiveBuffer, ref localIp);
                remoteIp = localIp;
                memoryStream.Write(receiveBuffer, 0, receivedLength);
                break;
            }
        }
        catch
        {
            Disconnect();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, remoteIp, result);
        // A zero-length datagram disconnects the socket, yet the empty array is still returned.
        if (result.Length == 0)
        {
            Disconnect();
        }
        return result;
    }

    public async Task<byte[]> ReceiveAsync(int length)
    {
        var receiveBuffer = new byte[length];
        using MemoryStream memoryStream = new();
        EndPoint localIp = LocalIP;
        EndPoint remoteIp = null;
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    await DisconnectAsync();
                    return null;
                }
                var receivedResult = await Client.ReceiveFromAsync(receiveBuffer, SocketFlags.None, localIp);
                remoteIp = receivedResult.RemoteEndPoint;
                await memoryStream.WriteAsync(receiveBuffer, 0, receivedResult.ReceivedBytes);
                break;
            }
        }
        catch
        {
            await DisconnectAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, remoteIp, result);
        if (result.Length == 0)
        {
            await DisconnectAsync();
        }
        return result;
    }

    /// <summary>
    /// Sends data, then returns the first datagram that arrives from any sender, whose endpoint
    /// replaces remoteIp for the Received call; null means the send left the socket unbound or the
    /// receive failed.
    /// </summary>
    public byte[] SendAndReceive(byte[] data, EndPoint remoteIp)
    {
        var sendResult = Send(data, remoteIp);
        if (!sendResult) return null;
        // A private buffer the size of the shared one keeps this call from writing into the buffer
        // a running Receive loop uses.
        var receiveBuffer = new byte[_receiveBuffer.Length];
        using MemoryStream memoryStream = new();
        EndPoint localIp = LocalIP;
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    Disconnect();
                    return null;
                }
                int receivedLength = Client.ReceiveFrom(receiveBuffer, ref localIp);
                remoteIp = localIp;
                memoryStream.Write(receiveBuffer, 0, receivedLength);
                break;
            }
        }
        catch
        {
            Disconnect();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, remoteIp, result);
        if (result.Length == 0)
        {
            Disconnect();
        }
        return result;
    }

    public async Task<byte[]> SendAndReceiveAsync(byte[] data, EndPoint remoteIp)
    {
        // Sends with the blocking Send, then awaits one datagram as SendAndReceive does.
        var sendResult = Send(data, remoteIp);
        if (!sendResult) return null;
        var receiveBuffer = new byte[_receiveBuffer.Length];
        using MemoryStream memoryStream = new();
        EndPoint localIp = LocalIP;
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    await DisconnectAsync();
                    return null;
                }
                var receivedResult = await Client.ReceiveFromAsync(receiveBuffer, SocketFlags.None, localIp);
                remoteIp = receivedResult.RemoteEndPoint;
                await memoryStream.WriteAsync(receiveBuffer, 0, receivedResult.ReceivedBytes);
                break;
            }
        }
        catch
        {
            await DisconnectAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, remoteIp, result);
        if (result.Length == 0)
        {
            await DisconnectAsync();
        }
        return result;
    }
}
