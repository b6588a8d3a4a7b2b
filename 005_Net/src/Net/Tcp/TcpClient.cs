/*
 * TCP client over a raw Socket that connects to RemoteIP, sends byte arrays, and reads replies
 * either on a background loop or synchronously, reporting each step through delegate callbacks. A
 * message is whatever has arrived when the socket reports no further available bytes, so framing
 * depends on timing, not on the data. TcpServer also reuses this class for accepted sockets by
 * assigning Client directly and starting Receive without Connect. A zero-length read, which means
 * the peer closed, or any error other than a receive timeout disconnects, and Disconnected fires
 * once per socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Common.Net.Legacy.Extensions;

namespace Common.Net.Legacy.Tcp
{
    public class TcpClient : IDisposable
    {
        // 连接成功回调
        public Action<TcpClient> Connected;

        // 连接关闭回调
        public Action<TcpClient> Disconnected;

        // 发送回调(tcpclient,字节)
        public Action<TcpClient, byte[]> Sent;

        // 接收回调(tcpclient,字节)
        public Action<TcpClient, byte[]> Received;

        // 连接状态
        public bool IsConnected => Client?.Connected ?? false;

        // 客户端标识
        public Guid Id { get; }

        // 客户端
        public Socket Client { get; set; }

        // 远端地址
        public IPEndPoint RemoteIP { get; set; } = new IPEndPoint(IPAddress.Any, 8000);

        // 发送超时
        public int SendTimeout { get; set; } = 10 * 1000;

        // 接受超时
        public int ReceiveTimeout { get; set; } = 10 * 1000;

        // 接受缓冲
        private readonly byte[] _receiveBuffer = new byte[8196];

        // 已关闭的客户端
        private Socket _closedClient;

        /// <summary>
        /// Each instance gets its own Guid so handlers shared by several clients can tell them
        /// apart.
        /// </summary>
        public TcpClient()
        {
            Id = Guid.NewGuid();
        }

        public void Connect()
        {
            if (IsConnected) return;

            // A fresh socket per connect; the timeouts set here make blocking Send and Receive
            // throw a TimedOut SocketException after that many milliseconds.
            Client = new Socket(RemoteIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SendTimeout);
            Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, ReceiveTimeout);
            try
            {
                Client.Connect(RemoteIP);
            }
            catch
            {
                // A failed connect releases the socket and rethrows; Client keeps the closed
                // socket, so IsConnected stays false and Connected is not raised.
                Client.SafeClose();
                throw;
            }

            Connected?.Invoke(this);
        }

        public void ConnectAndReceive()
        {
            Connect();

            // The receive loop gets its own thread and runs until the peer closes or a non-timeout
            // error occurs.
            new Thread(() => Receive()).Start();
        }

        public void Disconnect()
        {
            // _closedClient remembers the last socket torn down, so repeated calls from the
            // receive loop, Dispose or TcpServer.Stop close a given socket and raise Disconnected
            // only once; a later Connect assigns a new socket and so allows the next disconnect.
            if (Client == null || Client == _closedClient) return;
            _closedClient = Client;

            // 断开清理对象
            Client.SafeClose();
            Disconnected?.Invoke(this);
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        public bool Send(byte[] data)
        {
            // 连接服务器
            if (!IsConnected) Connect();

            // 发送数据
            Client.Send(data.AsSpan().ToArray(), SocketFlags.None);
            // Errors from Socket.Send propagate to the caller rather than disconnecting, so Sent
            // fires only for data that Send accepted.
            Sent?.Invoke(this, data);

            // 返回值
            return IsConnected;
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <returns></returns>
        public void Receive()
        {
            // 通知服务连接断开
            while (true)
            {
                using var ms = new MemoryStream();
                byte[] data;
                try
                {
                    while (true)
                    {
                        // 判断客户端是否存在
                        if (!IsConnected)
                        {
                            Disconnect();
                            return;
                        }
                        // Blocks until at least one byte arrives or ReceiveTimeout elapses;
                        // returns 0 when the peer has closed.
                        int readLength = Client.Receive(_receiveBuffer, SocketFlags.None);
                        ms.Write(_receiveBuffer, 0, readLength);
                        // Keeps reading while bytes are already queued; e.g. with 10000 bytes
                        // queued, the first read takes 8196, Available is 1804, the second read
                        // takes the rest, and Available 0 ends the message.
                        if (Client.Available == 0)
                        {
                            break;
                        }
                    }
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                    // A receive timeout means nothing arrived in time; the loop starts over with a
                    // fresh stream and keeps waiting.
                    continue;
                }
                catch
                {
                    Disconnect();
                    return;
                }
                data= ms.ToArray();
                Received?.Invoke(this, data);

                // Received has already been raised with the empty array of a peer close before the
                // loop disconnects here.
                if(data.Length==0)
                {
                    Disconnect();
                    return;
                }
            }
        }

        /// <summary>
        /// 接收指定数量数据
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public byte[] Receive(int length)
        {
            // 接收缓存
            byte[] receiveBuffer = new byte[length];
            using var ms = new MemoryStream();

            // 接收数据
            try
            {
                while (true)
                {
                    // 判断客户端是否存在
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }
                    // Asks only for the bytes still missing, reusing offset 0 since each chunk is
                    // copied out at once; e.g. length 10 and a first read of 6 asks for 4 next.
                    int readLength = Client.Receive(receiveBuffer, 0, length - (int)ms.Length, SocketFlags.None);
                    ms.Write(receiveBuffer, 0, readLength);
                    // A zero-byte read means the peer closed: what was collected is returned, and
                    // the client disconnects only when that is nothing at all.
                    if (readLength == 0 || ms.Length == length)
                    {
                        break;
                    }
                }
            }
            catch
            {
                // Any error, a receive timeout included, disconnects and returns null.
                Disconnect();
                return null;
            }

            // 接收字节
            byte[] data = ms.ToArray();

            // 收到数据,通知回调
            Received?.Invoke(this, data);

            // 判断是否失去连接
            if (data.Length == 0) Disconnect();

            // 返回
            return data;
        }

        /// <summary>
        /// 发送请求并等待响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] SendAndReceive(byte[] data)
        {
            // 发送数据
            bool result = Send(data);

            // 发送失败
            if (!result) return null;

            // 接收缓存
            using var ms = new MemoryStream();

            // 接收数据
            try
            {
                // Same framing as Receive(), on the shared _receiveBuffer; an exception from Send
                // reaches the caller, while a failure while waiting for the reply disconnects and
                // returns null.
                while (true)
                {
                    // 判断客户端是否存在
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }
                    int readLength = Client.Receive(_receiveBuffer, SocketFlags.None);
                    ms.Write(_receiveBuffer, 0, readLength);
                    if (Client.Available == 0)
                    {
                        break;
                    }
                }
            }
            catch
            {
                Disconnect();
                return null;
            }

            // 接收字节
            byte[] buffer = ms.ToArray();

            // 收到数据,通知回调
            Received?.Invoke(this, buffer);

            // 判断是否失去连接
            if (buffer.Length == 0) Disconnect();

            // 返回
            return buffer;
        }
    }
}
