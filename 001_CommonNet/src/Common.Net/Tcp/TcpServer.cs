/*
 * Listens on LocalIP and turns each accepted socket into a TcpClient whose receive loop runs on
 * its own thread or task. Accepted clients are kept in Clients, which is locked whenever it
 * changes and pruned of disconnected entries on every accept. Stop disconnects every tracked
 * client and closes the listening socket, which also makes a blocked Accept fail and so ends the
 * accept loop.
 */
using Common.Net.Extensions;
using System.Net;
using System.Net.Sockets;

namespace Common.Net.Tcp;

public class TcpServer : IDisposable
{
    public System.Action<TcpServer> Started;
    public System.Action<TcpServer> Stopped;
    public System.Action<TcpServer, TcpClient> Accepted;
    public List<TcpClient> Clients { get; private set; } = new();
    /// <summary>
    /// Set true only after bind and listen succeed and false at the start of Stop; the accept loops
    /// check it to start the server or to leave.
    /// </summary>
    public bool IsStarted { get; set; }
    public Guid Id { get; }
    public IPEndPoint LocalIP { get; set; } = new(IPAddress.Any, 8000);
    public Socket Server { get; set; }
    public int SendTimeout { get; set; } = 10_000;
    public int ReceiveTimeout { get; set; } = 10_000;
    /// <summary>
    /// Passed to Listen as the length of the queue of pending connections.
    /// </summary>
    public int Blacklog { get; set; } = 1024;

    public TcpServer()
    {
        Id = Guid.NewGuid();
    }

    public void Start()
    {
        if (IsStarted) return;
        Server = new(LocalIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
        Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);
        try
        {
            Server.Bind(LocalIP);
            Server.Listen(Blacklog);
        }
        catch
        {
            // On a bind or listen failure the socket is released and the exception rethrown,
            // leaving IsStarted false.
            Server.SafeClose();
            throw;
        }
        IsStarted = true;
        if (IsStarted) Started?.Invoke(this);
    }

    public async Task StartAsync()
        => await Task.Run(Start);

    public void StartAndAccept()
    {
        Start();
        if (IsStarted)
            new Thread(Accept).Start();
    }

    public async Task StartAndAcceptAsync()
    {
        await StartAsync();
        if (IsStarted)
            AcceptAsync();
    }

    public void Stop()
    {
        if (!IsStarted) return;
        // Clearing the flag first makes nested calls, such as the one from the accept loop after
        // its Accept fails, return at once.
        IsStarted = false;
        lock (Clients) Clients.ForEach(e => e.Disconnect());
        Server.SafeClose();
        Stopped?.Invoke(this);
    }

    public async Task StopAsync()
        => await Task.Run(Stop);

    public void Dispose()
        => Stop();

    public void Accept()
    {
        while (true)
        {
            // Calling Accept without Start starts the server here.
            if (!IsStarted) Start();
            Socket socket;
            try
            {
                socket = Server.Accept();
            }
            catch
            {
                // Stop closing the listening socket makes Accept fail, as do other errors; the
                // loop then stops the server, a no-op if already stopped, and exits.
                Stop();
                break;
            }
            TcpClient client = new() { Client = socket };
            lock (Clients)
            {
                Clients.RemoveAll(e => !e.IsConnected);
                Clients.Add(client);
            }
            // Accepted is raised before the client's Connected and before its receive thread
            // starts, so handlers can attach the client's own delegates before any data is
            // reported.
            Accepted?.Invoke(this, client);
            client.Connected?.Invoke(client);
            new Thread(client.Receive).Start();
            // If Stop ran on another thread meanwhile, the loop ends after handing off this
            // client.
            if (!IsStarted)
            {
                Stop();
                break;
            }
        }
    }

    public async Task AcceptAsync()
    {
        while (true)
        {
            if (!IsStarted) await StartAsync();
            Socket socket;
            try
            {
                socket = await Server.AcceptAsync();
            }
            catch
            {
                await StopAsync();
                break;
            }
            TcpClient client = new() { Client = socket };
            lock (Clients)
            {
                Clients.RemoveAll(e => !e.IsConnected);
                Clients.Add(client);
            }
            Accepted?.Invoke(this, client);
            client.Connected?.Invoke(client);
            // Not awaited, so each client's receive loop runs alongside the accept loop.
            client.ReceiveAsync();
            if (!IsStarted)
            {
                await StopAsync();
                break;
            }
        }
    }
}
