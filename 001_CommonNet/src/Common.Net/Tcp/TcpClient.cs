/*
 * Wraps a TCP socket as a client that connects to RemoteIP within a time limit, sends data, and
 * receives either in an endless loop or as single replies, in blocking and task-based forms.
 * Activity is reported through the Connected, Disconnected, Sent and Received delegates. TcpServer
 * reuses this class by setting Client to an accepted socket and starting Receive itself, so the
 * same receive and disconnect logic serves both sides. A received message is whatever has arrived
 * by the time the socket reports no more buffered bytes, and an empty message is taken as the peer
 * closing.
 */
using Common.Net.Extensions;
using System.Net;
using System.Net.Sockets;

namespace Common.Net.Tcp;

public class TcpClient : IDisposable
{
    public System.Action<TcpClient> Connected;
    public System.Action<TcpClient> Disconnected;
    public System.Action<TcpClient, byte[]> Sent;
    public System.Action<TcpClient, byte[]> Received;
    /// <summary>
    /// Mirrors Socket.Connected, which reflects the state as of the socket's last operation rather
    /// than a live check.
    /// </summary>
    public bool IsConnected => Client?.Connected == true;
    public Guid Id { get; }
    /// <summary>
    /// Defaults to IPAddress.Any on port 8000; its address family decides the family of the socket
    /// created in Connect.
    /// </summary>
    public IPEndPoint RemoteIP { get; set; } = new(IPAddress.Any, 8000);
    public Socket Client { get; set; }
    /// <summary>
    /// Milliseconds allowed for the connection attempt; the send and receive limits below become
    /// socket options when the socket is created.
    /// </summary>
    public int ConnectTimeout { get; set; } = 10_000;
    public int SendTimeout { get; set; } = 10_000;
    public int ReceiveTimeout { get; set; } = 10_000;
    private readonly byte[] _receiveBuffer = new byte[8196];
    /// <summary>
    /// The socket that Disconnect last closed; comparing against it makes repeated Disconnect calls
    /// on one socket raise Disconnected only once, while a new socket from Connect can be
    /// disconnected again.
    /// </summary>
    private Socket _closedClient;

    public TcpClient()
    {
        Id = Guid.NewGuid();
    }

    public void Connect()
    {
        if (IsConnected) return;
        // A new socket is created for every attempt, since a socket closed by Disconnect cannot be
        // reused.
        Client = new(RemoteIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
        Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);
        IAsyncResult result = Client.BeginConnect(RemoteIP, null, null);
        // Waits up to ConnectTimeout ms; on a timeout the socket is closed without an exception,
        // so callers learn of the failure only through IsConnected.
        bool success = result.AsyncWaitHandle.WaitOne(ConnectTimeout, true);
        if (success)
        {
            try
            {
                // EndConnect rethrows the attempt's error, such as a refused connection; the
                // socket is closed before the exception goes to the caller.
                Client.EndConnect(result);
            }
            catch
            {
                Client.SafeClose();
                throw;
            }
            if (IsConnected) Connected?.Invoke(this);
            return;
        }
        Client.SafeClose();
    }

    public async Task ConnectAsync()
    {
        if (IsConnected) return;
        Client = new(RemoteIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
        Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);
        var task = Client.ConnectAsync(RemoteIP);
        // Whichever finishes first wins; a failed or timed-out attempt raises no exception here
        // and leaves IsConnected false.
        await Task.WhenAny(task, Task.Delay(ConnectTimeout));
        if (IsConnected) Connected?.Invoke(this);
        else Client.SafeClose();
        // Reading t.Exception marks a later fault of the abandoned connect task as observed.
        _ = task.ContinueWith(t => t.Exception);
    }

    public void ConnectAndReceive()
    {
        Connect();
        // Receive runs on a new thread, which then raises Received and Disconnected.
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
        // Null means Connect never ran; a socket already closed here returns early, so the event
        // is not repeated.
        if (Client == null || Client == _closedClient) return;
        _closedClient = Client;
        Client.SafeClose();
        Disconnected?.Invoke(this);
    }

    public async Task DisconnectAsync()
        => await Task.Run(Disconnect);

    public void Dispose()
        => Disconnect();

    public bool Send(byte[] data)
    {
        // Connects on demand and returns false without sending if that fails; after sending, the
        // result is the connection state.
        if (!IsConnected) Connect();
        if (!IsConnected) return false;
        Client.Send(data);
        Sent?.Invoke(this, data);
        return IsConnected;
    }

    public async Task<bool> SendAsync(byte[] data)
    {
        if (!IsConnected) await ConnectAsync();
        if (!IsConnected) return false;
        await Client.SendAsync(data, SocketFlags.None);
        Sent?.Invoke(this, data);
        return IsConnected;
    }

    public void Receive()
    {
        // Each outer pass builds one message from chunks read until Socket.Available reports
        // nothing more buffered; there is no pause, so a message is only what had arrived by then.
        // Example: 100 bytes buffered before the first read give one Received call of 100 bytes,
        // and a later segment becomes its own message.
        while (true)
        {
            using MemoryStream memoryStream = new();
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        Disconnect();
                        return;
                    }
                    int receivedLength = Client.Receive(_receiveBuffer);
                    memoryStream.Write(_receiveBuffer, 0, receivedLength);
                    if (Client.Available == 0) break;
                }
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                // ReceiveTimeout elapsed with nothing received: the pass restarts, keeping the
                // loop alive through idle periods.
                continue;
            }
            catch
            {
                Disconnect();
                break;
            }
            var result = memoryStream.ToArray();
            Received?.Invoke(this, result);
            // Socket.Receive returns 0 when the peer has closed its side, so an empty message
            // means the connection ended; Received still gets the empty array first, then the
            // socket is closed and the loop stops.
            if (result.Length == 0)
            {
                Disconnect();
                break;
            }
        }
    }

    public async Task ReceiveAsync()
    {
        // Same framing as Receive(), but there is no separate timeout case: any exception
        // disconnects and ends the loop.
        while (true)
        {
            using MemoryStream memoryStream = new();
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        await DisconnectAsync();
                        return;
                    }
                    int receivedLength = await Client.ReceiveAsync(_receiveBuffer, SocketFlags.None);
                    await memoryStream.WriteAsync(_receiveBuffer, 0, receivedLength);
                    if (Client.Available == 0) break;
                }
            }
            catch
            {
                await DisconnectAsync();
                break;
            }
            var result = memoryStream.ToArray();
            Received?.Invoke(this, result);
            if (result.Length == 0)
            {
                await DisconnectAsync();
                break;
            }
        }
    }

    /// <summary>
    /// Reads until length bytes arrive or the peer closes, so the result can be shorter than
    /// length. Example: with length 100, a peer that sends 40 and closes gives reads of 40 and then
    /// 0, and 40 bytes are returned.
    /// </summary>
    public byte[] Receive(int length)
    {
        var receiveBuffer = new byte[length];
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    Disconnect();
                    return null;
                }
                // Asks only for the bytes still missing, so reads never go past length.
                int receivedLength = Client.Receive(receiveBuffer, 0, length - (int)memoryStream.Length, SocketFlags.None);
                memoryStream.Write(receiveBuffer, 0, receivedLength);
                if (receivedLength == 0 || memoryStream.Length == length) break;
            }
        }
        catch
        {
            Disconnect();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, result);
        // An empty result means the peer closed before sending anything; the socket is
        // disconnected but the empty array, not null, is returned.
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
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    await DisconnectAsync();
                    return null;
                }
                int receivedLength = await Client.ReceiveAsync(receiveBuffer.AsMemory(0, length - (int)memoryStream.Length), SocketFlags.None);
                await memoryStream.WriteAsync(receiveBuffer, 0, receivedLength);
                if (receivedLength == 0 || memoryStream.Length == length) break;
            }
        }
        catch
        {
            await DisconnectAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, result);
        if (result.Length == 0)
        {
            await DisconnectAsync();
        }
        return result;
    }

    /// <summary>
    /// Sends, then reads one message with the same Available rule as Receive(); null means the send
    /// failed or an error or disconnect happened while reading, while an exception thrown by the
    /// send itself reaches the caller.
    /// </summary>
    public byte[] SendAndReceive(byte[] data)
    {
        var sendResult = Send(data);
        if (!sendResult) return null;
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    Disconnect();
                    return null;
                }
                int receivedLength = Client.Receive(_receiveBuffer);
                memoryStream.Write(_receiveBuffer, 0, receivedLength);
                if (Client.Available == 0) break;
            }
        }
        catch
        {
            Disconnect();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, result);
        if (result.Length == 0)
        {
            Disconnect();
        }
        return result;
    }

    /// <summary>
    /// Async form of SendAndReceive with the same results.
    /// </summary>
    public async Task<byte[]> SendAndReceiveAsync(byte[] data)
    {
        var sendResult = await SendAsync(data);
        if (!sendResult) return null;
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsConnected)
                {
                    await DisconnectAsync();
                    return null;
                }
                int receivedLength = await Client.ReceiveAsync(_receiveBuffer, SocketFlags.None);
                await memoryStream.WriteAsync(_receiveBuffer, 0, receivedLength);
                if (Client.Available == 0) break;
            }
        }
        catch
        {
            await DisconnectAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Received?.Invoke(this, result);
        if (result.Length == 0)
        {
            await DisconnectAsync();
        }
        return result;
    }
}
