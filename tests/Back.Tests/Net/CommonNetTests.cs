/*
 * Drives the TCP, UDP and serial clients over loopback endpoints and a serial pair. Event handlers
 * complete Signal tasks that each test awaits with the Wait timeout. The tests fix the order of
 * the open, send, receive and close events, and what a failed bind or connect leaves behind. They
 * also check that receive calls return exactly the requested length or one datagram, and that
 * receive loops outlive their receive timeout.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using Common.Net.Com;
using Common.Net.Extensions;
using Common.Net.Tcp;
using Common.Net.Udp;
using Xunit;
using static Back.Tests.Net.NetHelper;
using TcpClient = Common.Net.Tcp.TcpClient;
using UdpClient = Common.Net.Udp.UdpClient;

namespace Back.Tests.Net;

public class CommonNetTests
{
    /// <summary>
    /// Every client the server accepts sends each non-empty chunk it receives straight back. The
    /// handler is attached inside Accepted, so each connection gets its own echo.
    /// </summary>
    private static TcpServer EchoServer(IPEndPoint endPoint)
    {
        var server = new TcpServer { LocalIP = endPoint };
        server.Accepted += (s, c) => c.Received += (cc, data) => { if (data.Length > 0) cc.Send(data); };
        server.StartAndAccept();
        return server;
    }

    [Fact]
    public async Task TcpServer_AcceptsReceivesAndStopDisconnectsClients()
    {
        var endPoint = FreeEndPoint();
        using var server = new TcpServer { LocalIP = endPoint };
        // Each event handler below completes its signal with TrySetResult, which ignores any event
        // after the first.
        var started = Signal<bool>();
        var stopped = Signal<bool>();
        var received = Signal<byte[]>();
        int stops = 0;
        server.Started += s => started.TrySetResult(true);
        server.Stopped += s => { Interlocked.Increment(ref stops); stopped.TrySetResult(true); };
        server.Accepted += (s, c) => c.Received += (cc, data) => received.TrySetResult(data);
        server.StartAndAccept();
        await started.Task.WaitAsync(Wait);
        // A second server on the occupied endpoint fails to bind, and the failed Start leaves its
        // socket disposed.
        var busy = new TcpServer { LocalIP = endPoint };
        Assert.Throws<SocketException>(() => busy.Start());
        Assert.Throws<ObjectDisposedException>(() => busy.Server.Available);

        var client = new TcpClient { RemoteIP = endPoint };
        var disconnected = Signal<bool>();
        client.Disconnected += c => disconnected.TrySetResult(true);
        client.ConnectAndReceive();
        client.Send(Bytes("hello"));
        Assert.Equal("hello", Text(await received.Task.WaitAsync(Wait)));
        // The server tracks the one accepted connection in Clients.
        Assert.Single(server.Clients);

        // Stop raises Stopped and drops the connected client, which in turn raises Disconnected.
        server.Stop();
        await stopped.Task.WaitAsync(Wait);
        await disconnected.Task.WaitAsync(Wait);
        Assert.False(server.IsStarted);
        // The pause gives any second Stopped event time to arrive; the count must stay at 1.
        await Task.Delay(200);
        Assert.Equal(1, stops);
    }

    [Fact]
    public async Task TcpServerAndClient_AsyncForms()
    {
        var endPoint = FreeEndPoint();
        var server = new TcpServer { LocalIP = endPoint };
        var received = Signal<byte[]>();
        // Completing received inside the echo handler tells the test that the server saw the data.
        server.Accepted += (s, c) => c.Received += (cc, data) => { if (data.Length > 0) { cc.Send(data); received.TrySetResult(data); } };
        await server.StartAndAcceptAsync();

        var client = new TcpClient { RemoteIP = endPoint };
        var connected = Signal<bool>();
        client.Connected += c => connected.TrySetResult(true);
        await client.ConnectAsync();
        // ConnectAsync raises Connected.
        Assert.True(await connected.Task.WaitAsync(Wait));
        Assert.Equal("ping", Text(await client.SendAndReceiveAsync(Bytes("ping"))));
        Assert.True(await client.SendAsync(Bytes("again")));
        // ReceiveAsync(5) returns exactly the five bytes of "again".
        Assert.Equal("again", Text(await client.ReceiveAsync(5)));
        await client.DisconnectAsync();
        Assert.False(client.IsConnected);

        // ConnectAndReceiveAsync starts the loop that raises Received for the echo.
        var looping = new TcpClient { RemoteIP = endPoint };
        var echoed = Signal<byte[]>();
        looping.Received += (c, data) => echoed.TrySetResult(data);
        await looping.ConnectAndReceiveAsync();
        looping.Send(Bytes("loop"));
        Assert.Equal("loop", Text(await echoed.Task.WaitAsync(Wait)));
        await server.StopAsync();
        Assert.False(server.IsStarted);
    }

    [Fact]
    public void TcpClient_ConnectSendReceiveAndDisconnect()
    {
        var endPoint = FreeEndPoint();
        using var server = EchoServer(endPoint);
        var client = new TcpClient { RemoteIP = endPoint };
        var events = new List<string>();
        client.Connected += c => events.Add("connected");
        client.Sent += (c, data) => events.Add("sent " + Text(data));
        client.Received += (c, data) => events.Add("received " + Text(data));
        client.Disconnected += c => events.Add("disconnected");

        client.Connect();
        Assert.True(client.IsConnected);
        Assert.Equal("ping", Text(client.SendAndReceive(Bytes("ping"))));
        client.Send(Bytes("abc"));
        Assert.Equal("abc", Text(client.Receive(3)));
        client.Disconnect();

        Assert.False(client.IsConnected);
        // Sent comes before its matching Received, and SendAndReceive and Receive raise Received
        // just as the loop does.
        Assert.Equal(new[] { "connected", "sent ping", "received ping", "sent abc", "received abc", "disconnected" }, events);
    }

    [Fact]
    public async Task TcpClient_RefusedNotConnectedAndPeerClosed()
    {
        // Nothing listens on this endpoint, so every connection attempt is refused.
        var nobody = FreeEndPoint();
        var refused = new TcpClient { RemoteIP = nobody };
        // The synchronous Connect throws SocketException and leaves the socket disposed.
        Assert.Throws<SocketException>(() => refused.Connect());
        Assert.Throws<ObjectDisposedException>(() => refused.Client.Available);
        Assert.False(refused.IsConnected);
        var refusedAsync = new TcpClient { RemoteIP = nobody, ConnectTimeout = 2000 };
        // ConnectAsync does not throw when refused; it only leaves IsConnected false.
        await refusedAsync.ConnectAsync();
        Assert.False(refusedAsync.IsConnected);
        // Receive, sync or async, on a client that never connected returns null.
        Assert.Null(new TcpClient().Receive(16));
        Assert.Null(await new TcpClient().ReceiveAsync(16));

        var endPoint = FreeEndPoint();
        var accepted = Signal<TcpClient>();
        using var server = new TcpServer { LocalIP = endPoint };
        server.Accepted += (s, c) => accepted.TrySetResult(c);
        server.StartAndAccept();
        var client = new TcpClient { RemoteIP = endPoint };
        var disconnected = Signal<bool>();
        client.Disconnected += c => disconnected.TrySetResult(true);
        client.ConnectAndReceive();
        (await accepted.Task.WaitAsync(Wait)).Disconnect();
        // Closing the accepted side makes the client's receive loop raise Disconnected.
        Assert.True(await disconnected.Task.WaitAsync(Wait));

        // A new signal is needed because the old one is already completed.
        accepted = Signal<TcpClient>();
        var reset = new TcpClient { RemoteIP = endPoint };
        disconnected = Signal<bool>();
        reset.Disconnected += c => disconnected.TrySetResult(true);
        reset.ConnectAndReceive();
        var peer = (await accepted.Task.WaitAsync(Wait)).Client;
        // A zero linger time makes Close reset the connection rather than end it normally, and the
        // client must report Disconnected in that case too.
        peer.LingerState = new LingerOption(true, 0);
        peer.Close();
        Assert.True(await disconnected.Task.WaitAsync(Wait));
        Assert.Single(server.Clients);
    }

    [Fact]
    public async Task TcpClient_ConnectTimeoutClosesTheAttemptAndSendFails()
    {
        // The listener never accepts, and its backlog of 0 is filled by three queued connections.
        // This leaves the client's attempt pending, so its 500 ms ConnectTimeout can expire.
        using var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        listener.Listen(0);
        var endPoint = (IPEndPoint)listener.LocalEndPoint;
        var queued = new List<Socket>();
        for (int i = 0; i < 3; i++)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Wait(300) bounds each queued attempt, since some may never complete.
            socket.ConnectAsync(endPoint).Wait(300);
            queued.Add(socket);
        }

        var client = new TcpClient { RemoteIP = endPoint, ConnectTimeout = 500 };
        client.Connect();
        Assert.False(client.IsConnected);
        // After the timeout the attempt's socket is closed, and Send reports false instead of
        // throwing.
        Assert.True(client.Client.SafeHandle.IsClosed);
        Assert.False(client.Send(Bytes("lost")));
        var watch = Stopwatch.StartNew();
        var connecting = client.ConnectAsync();
        // ConnectAsync must hand back its task within 250 ms, well under the 500 ms timeout, so it
        // does not block the caller.
        Assert.True(watch.ElapsedMilliseconds < 250);
        await connecting;
        Assert.False(client.IsConnected);
        Assert.True(client.Client.SafeHandle.IsClosed);
        Assert.False(await client.SendAsync(Bytes("lost")));
        // The queued sockets are closed by hand, because only the listener has a using.
        queued.ForEach(e => e.Close());
    }

    [Fact]
    public async Task TcpClient_ReceivesTheAskedLength()
    {
        var endPoint = FreeEndPoint();
        using var server = new TcpServer { LocalIP = endPoint };
        var accepted = Signal<TcpClient>();
        server.Accepted += (s, c) => accepted.TrySetResult(c);
        server.StartAndAccept();
        using var client = new TcpClient { RemoteIP = endPoint };
        client.Connect();
        var peer = await accepted.Task.WaitAsync(Wait);

        peer.Send(Bytes("abcdef"));
        // Receive returns exactly the length asked for, leaving "def" for the next call.
        Assert.Equal("abc", Text(client.Receive(3)));
        Assert.Equal("def", Text(await client.ReceiveAsync(3)));
        // "world" arrives as "wor" and then, 200 ms later, as "ld"; Receive(5) must wait for both
        // parts.
        var late = Task.Run(async () => { peer.Send(Bytes("wor")); await Task.Delay(200); peer.Send(Bytes("ld")); });
        Assert.Equal("world", Text(client.Receive(5)));
        await late;
    }

    [Fact]
    public async Task Clients_KeepListeningPastTheReceiveTimeout()
    {
        var endPoint = FreeEndPoint();
        using var server = new TcpServer { LocalIP = endPoint };
        var accepted = Signal<TcpClient>();
        server.Accepted += (s, c) => accepted.TrySetResult(c);
        server.StartAndAccept();
        // A receive timeout of 200 ms expires several times during the 700 ms pause below.
        using var tcp = new TcpClient { RemoteIP = endPoint, ReceiveTimeout = 200 };
        var tcpHeard = Signal<byte[]>();
        tcp.Received += (c, data) => tcpHeard.TrySetResult(data);
        tcp.ConnectAndReceive();
        var peer = await accepted.Task.WaitAsync(Wait);

        using var udp = new UdpClient { LocalIP = FreeEndPoint(), ReceiveTimeout = 200 };
        var udpHeard = Signal<byte[]>();
        udp.Received += (u, remote, data) => udpHeard.TrySetResult(data);
        udp.ConnectAndReceive();

        var (port, device, socat) = SerialPair();
        using var _ = socat;
        using var serialPeer = new SerialPort(device);
        serialPeer.Open();
        using var com = new ComClient { PortName = port, ReadTimeout = 200 };
        var comHeard = Signal<byte[]>();
        com.Readed += (c, data) => comHeard.TrySetResult(data);
        com.OpenAndRead();

        // After several timeouts each client must still be connected or open, and its loop must
        // still deliver data.
        await Task.Delay(700);
        Assert.True(tcp.IsConnected);
        Assert.True(udp.IsConnected);
        Assert.True(com.IsOpen);
        peer.Send(Bytes("tcp"));
        Assert.Equal("tcp", Text(await tcpHeard.Task.WaitAsync(Wait)));
        // A throwaway client sends to the listener's local endpoint.
        new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) }.Send(Bytes("udp"), udp.LocalIP);
        Assert.Equal("udp", Text(await udpHeard.Task.WaitAsync(Wait)));
        serialPeer.Write("com");
        Assert.Equal("com", Text(await comHeard.Task.WaitAsync(Wait)));
    }

    [Fact]
    public async Task UdpClient_BindsSendsAndReportsTheSender()
    {
        var endPoint = FreeEndPoint();
        using var echo = new UdpClient { LocalIP = endPoint };
        var sender = Signal<EndPoint>();
        echo.Received += (u, remote, data) => { if (data.Length > 0) { sender.TrySetResult(remote); u.Send(data, remote); } };
        int echoDisconnects = 0;
        echo.Disconnected += u => Interlocked.Increment(ref echoDisconnects);
        echo.ConnectAndReceive();
        // Binding a second client to the echo's endpoint fails, and the failed Connect leaves its
        // socket disposed.
        var busy = new UdpClient { LocalIP = endPoint };
        Assert.Throws<SocketException>(() => busy.Connect());
        Assert.Throws<ObjectDisposedException>(() => busy.Client.Available);
        // An empty datagram reaches echo first. Its handler skips empty data, so sender is set
        // only by the ping.
        new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) }.Send(Array.Empty<byte>(), endPoint);

        var client = new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) };
        var events = new List<string>();
        client.Connected += u => events.Add("connected");
        client.Sent += (u, remote, data) => events.Add($"sent {Text(data)} to {remote}");
        client.Disconnected += u => events.Add("disconnected");
        client.Connect();
        Assert.Equal("ping", Text(client.SendAndReceive(Bytes("ping"), endPoint)));
        // The echo reports the sender as the client's own local endpoint.
        Assert.Equal(client.Client.LocalEndPoint, await sender.Task.WaitAsync(Wait));
        client.Send(Bytes("abc"), endPoint);
        Assert.Equal("abc", Text(client.Receive(64)));
        client.Disconnect();
        // Sent events carry the remote endpoint. No Received handler is attached to this client,
        // so the list holds no receive entries.
        Assert.Equal(new[] { "connected", $"sent ping to {endPoint}", $"sent abc to {endPoint}", "disconnected" }, events);

        var asyncClient = new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) };
        await asyncClient.ConnectAsync();
        Assert.Equal("one", Text(await asyncClient.SendAndReceiveAsync(Bytes("one"), endPoint)));
        await asyncClient.SendAsync(Bytes("two"), endPoint);
        Assert.Equal("two", Text(await asyncClient.ReceiveAsync(64)));
        await asyncClient.DisconnectAsync();
        Assert.False(asyncClient.IsConnected);

        var listener = new UdpClient { LocalIP = FreeEndPoint() };
        var heard = Signal<byte[]>();
        listener.Received += (u, remote, data) => { if (data.Length > 0) heard.TrySetResult(data); };
        await listener.ConnectAndReceiveAsync();
        // The empty datagram does not complete heard, so "hi" must be the first non-empty datagram
        // through the loop.
        new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) }.Send(Array.Empty<byte>(), listener.LocalIP);
        new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) }.Send(Bytes("hi"), listener.LocalIP);
        Assert.Equal("hi", Text(await heard.Task.WaitAsync(Wait)));
        int listenerDisconnects = 0;
        // The handler is subscribed after the loop started. Each Disconnect must raise
        // Disconnected exactly once, which the 200 ms pause lets the test confirm.
        listener.Disconnected += u => Interlocked.Increment(ref listenerDisconnects);
        listener.Disconnect();
        echo.Disconnect();
        await Task.Delay(200);
        Assert.Equal((1, 1), (echoDisconnects, listenerDisconnects));
    }

    [Fact]
    public async Task UdpClient_ReadsQueuedDatagramsOneAtATime()
    {
        // Connect starts no receive loop, so the three datagrams wait in the socket until they are
        // read.
        using var client = new UdpClient { LocalIP = FreeEndPoint() };
        var heard = new List<(string, EndPoint)>();
        client.Received += (u, remote, data) => heard.Add((Text(data), remote));
        client.Connect();
        using var one = new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) };
        using var two = new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) };
        one.Send(Bytes("from-one"), client.LocalIP);
        two.Send(Bytes("from-two"), client.LocalIP);
        one.Send(Bytes("from-three"), client.LocalIP);
        await Task.Delay(100);

        // Each Receive, sync or async, takes one whole datagram in arrival order.
        Assert.Equal("from-one", Text(client.Receive(64)));
        Assert.Equal("from-two", Text(await client.ReceiveAsync(64)));
        Assert.Equal("from-three", Text(client.Receive(64)));
        // Direct receive calls also raise Received, each time with that datagram's sender.
        Assert.Equal(new[] { ("from-one", one.Client.LocalEndPoint), ("from-two", two.Client.LocalEndPoint), ("from-three", one.Client.LocalEndPoint) }, heard);
    }

    [Fact]
    public async Task ComClient_OpensWritesReadsAndCloses()
    {
        var (port, device, socat) = SerialPair();
        using var _ = socat;
        // The peer's ReadTimeout bounds its BaseStream reads below.
        using var peer = new SerialPort(device) { ReadTimeout = 5000 };
        peer.Open();
        var client = new ComClient { PortName = port, ReadTimeout = 5000 };
        var events = new List<string>();
        client.Opened += c => events.Add("opened");
        client.Writed += (c, data) => events.Add("writed " + Text(data));
        client.Readed += (c, data) => events.Add("readed " + Text(data));
        client.Closed += c => events.Add("closed");

        client.Open();
        client.Write(Bytes("hello"));
        var buffer = new byte[64];
        // The peer reads what Write sent; buffer[..n] keeps only the n bytes actually read.
        Assert.Equal("hello", Text(buffer[..peer.BaseStream.Read(buffer)]));
        peer.Write("world");
        Assert.Equal("world", Text(client.Read(5)));
        // The peer answers on another thread, since WriteAndRead waits for the reply.
        var answer = Task.Run(() => { peer.BaseStream.Read(buffer); peer.Write("pong"); });
        Assert.Equal("pong", Text(client.WriteAndRead(Bytes("ping"))));
        await answer;
        client.Close();
        Assert.False(client.IsOpen);
        // Writed and Readed follow each call in order, with Opened first and Closed last.
        Assert.Equal(new[] { "opened", "writed hello", "readed world", "writed ping", "readed pong", "closed" }, events);

        // A second client opens the same port after Close, so Close must release it.
        var reader = new ComClient { PortName = port, ReadTimeout = 5000 };
        var readed = Signal<byte[]>();
        reader.Readed += (c, data) => readed.TrySetResult(data);
        reader.OpenAndRead();
        peer.Write("loop");
        Assert.Equal("loop", Text(await readed.Task.WaitAsync(Wait)));
        reader.Close();
    }

    [Fact]
    public async Task ComClient_AsyncForms()
    {
        var (port, device, socat) = SerialPair();
        using var _ = socat;
        using var peer = new SerialPort(device) { ReadTimeout = 5000 };
        peer.Open();
        var client = new ComClient { PortName = port, ReadTimeout = 5000 };

        await client.OpenAsync();
        Assert.True(await client.WriteAsync(Bytes("hello")));
        var buffer = new byte[64];
        Assert.Equal("hello", Text(buffer[..peer.BaseStream.Read(buffer)]));
        peer.Write("world");
        Assert.Equal("world", Text(await client.ReadAsync(5)));
        peer.Write("abcdef");
        // Read(3) returns exactly three bytes and leaves "def" for ReadAsync.
        Assert.Equal("abc", Text(client.Read(3)));
        Assert.Equal("def", Text(await client.ReadAsync(3)));
        var answer = Task.Run(() => { peer.BaseStream.Read(buffer); peer.Write("pong"); });
        Assert.Equal("pong", Text(await client.WriteAndReadAsync(Bytes("ping"))));
        await answer;
        await client.CloseAsync();

        // The same client reopens after CloseAsync, and its read loop raises Readed.
        var readed = Signal<byte[]>();
        client.Readed += (c, data) => readed.TrySetResult(data);
        await client.OpenAndReadAsync();
        peer.Write("loop");
        Assert.Equal("loop", Text(await readed.Task.WaitAsync(Wait)));
        client.Close();
        Assert.False(client.IsOpen);
    }

    /// <summary>
    /// SafeClose is an extension method, so the calls on null references reach it and must return
    /// without throwing.
    /// </summary>
    [Fact]
    public void SafeClose_IgnoresNullAndClosedObjects()
    {
        ((Socket)null).SafeClose();
        ((SerialPort)null).SafeClose();
        // Closing the same socket twice must not throw.
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.SafeClose();
        socket.SafeClose();
        // This port is never opened, and closing it once or twice must not throw.
        var serialPort = new SerialPort("/dev/null-port");
        serialPort.SafeClose();
        serialPort.SafeClose();
    }
}
