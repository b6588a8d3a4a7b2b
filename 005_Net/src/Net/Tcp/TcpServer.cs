/*
 * Listens on LocalIP and, on a dedicated thread, accepts connections, wrapping each accepted
 * socket in a TcpClient that gets its own receive thread. Clients holds those wrappers and is
 * locked whenever it is changed or walked; closed entries are pruned only when a new client is
 * accepted. Stop disconnects every listed client before closing the listening socket, and closing
 * that socket makes the blocking Accept throw, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Common.Net.Legacy.Extensions;

namespace Common.Net.Legacy.Tcp
{
    public class TcpServer : IDisposable
    {
        // 监听成功回调
        public Action<TcpServer> Started;

        // 连接关闭回调
        public Action<TcpServer> Stopped;

        // 接受连接回调(tcpserver,客户端)
        public Action<TcpServer,TcpClient> Accepted;

        // 启动状态
        public bool IsStarted { get; set; }

        // 服务标识
        public Guid Id { get; }

        // 服务端
        public Socket Server { get; set; }

        // 客户端列表
        public List<TcpClient> Clients { get; private set; } = new List<TcpClient>();

        // 监听地址
        public IPEndPoint LocalIP { get; set; } = new IPEndPoint(IPAddress.Any, 8000);

        // 发送超时
        public int SendTimeout { get; set; } = 10 * 1000;

        // 接受超时
        public int ReceiveTimeout { get; set; } = 10 * 1000;

        // 挂起队列
        public int Blacklog { get; set; } = 1024;

        public TcpServer()
        {
            Id = Guid.NewGuid();
        }

        public void Start()
        {
            // Calling Start while started does nothing, so Started fires once per start.
            if (IsStarted) return;

            Server = new Socket(LocalIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
            Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);
            // IsStarted is set only after Bind and Listen both succeed; on failure the socket is
            // released and the exception rethrown.
            try
            {
                Server.Bind(LocalIP);
                Server.Listen(Blacklog);
            }
            catch
            {
                Server.SafeClose();
                throw;
            }

            IsStarted = true;

            Started?.Invoke(this);
        }

        public void StartAndAccept()
        {
            Start();

            // The accept loop gets its own thread and runs until Accept fails or the server is
            // stopped.
            new Thread(() => Accept()).Start();
        }

        public void Stop()
        {
            if (!IsStarted) return;

            // Cleared first so a second Stop, including the one from the accept loop after the
            // socket closes, returns at once.
            IsStarted = false;

            // 断开所有客户
            lock (Clients) Clients.ForEach(e => e.Disconnect());

            // 停止用户监听
            Server.SafeClose();

            Stopped?.Invoke(this);
        }

        public void Dispose()
        {
            Stop();
        }

        public void Accept()
        {
            // 等待客户端连接
            while (true)
            {
                // 开启栓查
                if (!IsStarted)
                {
                    // A server that was never started, or stopped between passes, is started again
                    // before waiting.
                    Start();
                }
                Socket tcpSocket;
                try
                {
                    tcpSocket = Server.Accept();
                }
                catch
                {
                    // Accept fails when Stop closes the listening socket; this Stop then returns
                    // at once because IsStarted is already false, and the loop ends.
                    Stop();
                    return;
                }
                // The accepted socket is assigned directly, so the wrapper's Connect and RemoteIP
                // are not used.
                var client = new TcpClient
                {
                    Client = tcpSocket
                };
                lock (Clients)
                {
                    // Closed wrappers are dropped each time a client joins, so the list can hold
                    // closed entries between accepts.
                    Clients.RemoveAll(e => !e.IsConnected);
                    // After this, Accepted fires before the client's own Connected callback and
                    // before its receive thread starts, so callbacks assigned inside an Accepted
                    // handler get both the Connected call and every received message.
                    Clients.Add(client);
                }

                // 通知侦听
                Accepted?.Invoke(this, client);

                // 通知连接回调
                client.Connected?.Invoke(client);

                // 等待接受数据
                new Thread(() => client.Receive()).Start();

                // 栓查监听状态
                if (!IsStarted)
                {
                    // If Stop ran during the callbacks the loop ends here; this Stop call returns
                    // at once because IsStarted is already false.
                    Stop();
                    return;
                }
            }
        }
    }
}
