/*
 * Binds a UDP socket to LocalIP, sends datagrams to a given endpoint, and receives one datagram
 * per read, either on a background loop or synchronously, passing the sender's endpoint to the
 * callbacks. There is no connection: IsConnected is a flag set after a successful bind and cleared
 * by Disconnect, which keeps the socket from being closed twice. A receive timeout is retried only
 * in the background loop; in the synchronous reads it closes the socket and yields null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Common.Net.Legacy.Extensions;

namespace Common.Net.Legacy.Udp
{
    public class UdpClient : IDisposable
    {
        // 连接成功回调
        public Action<UdpClient> Connected;

        // 连接关闭回调
        public Action<UdpClient> Disconnected;

        // 发送回调(udpclient,客户端,字节)
        public Action<UdpClient, EndPoint, byte[]> Sent;

        // 接收回调(udpclient,客户端,字节)
        public Action<UdpClient, EndPoint, byte[]> Received;

        // 连接状态
        public bool IsConnected { get; set; }

        // 客户端标识
        public Guid Id { get; }

        // 客户端
        public Socket Client { get; set; }

        // 监听地址
        public IPEndPoint LocalIP { get; set; } = new IPEndPoint(IPAddress.Any, 8000);

        // 发送超时
        public int SendTimeout { get; set; } = 10 * 1000;

        // 接受超时
        public int ReceiveTimeout { get; set; } = 10 * 1000;

        // 接受缓冲
        private readonly byte[] _receiveBuffer = new byte[8196];

        public UdpClient()
        {
            Id = Guid.NewGuid();
        }

        public void Connect()
        {
            if (IsConnected) return;

            // A fresh socket per connect; the timeouts make SendTo and ReceiveFrom throw a
            // TimedOut SocketException after that many milliseconds.
            Client = new Socket(LocalIP.AddressFamily, SocketType.Dgram, ProtocolType.Udp)
            {
                SendTimeout = SendTimeout,
                ReceiveTimeout = ReceiveTimeout
            };
            try
            {
                Client.Bind(LocalIP);
            }
            catch
            {
                // If the bind fails, for example because the port is taken, the socket is
                // released, the exception rethrown, and IsConnected stays false.
                Client.SafeClose();
                throw;
            }

            IsConnected = true;
            Connected?.Invoke(this);
        }

        public void ConnectAndReceive()
        {
            Connect();

            new Thread(() => Receive()).Start();
        }

        public void Disconnect()
        {
            if (!IsConnected) return;

            // Cleared before closing, so a second call, such as from the receive loop after
            // Dispose, returns at once and Disconnected fires once.
            IsConnected = false;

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
        public bool Send(byte[] data,EndPoint remoteIp)
        {
            // 连接服务器
            if (!IsConnected) Connect();

            // 发送数据
            Client.SendTo(data.AsSpan().ToArray(), SocketFlags.None, remoteIp);
            // Sent fires after SendTo returns; the result is the bind state, not a delivery
            // confirmation, since UDP gives none.
            Sent?.Invoke(this, remoteIp, data);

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
                // 固定写法,必须把端口开在0.0.0.0
                EndPoint remoteIP = LocalIP;
                // ReceiveFrom overwrites remoteIP with the sender's address; iep keeps that sender
                // for the callback.
                EndPoint iep = null;
                byte[] data;
                try
                {
                    while (true)
                    {
                        if (!IsConnected)
                        {
                            Disconnect();
                            return;
                        }
                        // Each call returns one whole datagram, so the inner loop always breaks
                        // after a single read.
                        int readLength = Client.ReceiveFrom(_receiveBuffer, SocketFlags.None, ref remoteIP);
                        iep = remoteIP;
                        ms.Write(_receiveBuffer, 0, readLength);
                        break;
                    }
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                    // A timeout means no datagram arrived in time; the loop starts over and keeps
                    // waiting.
                    continue;
                }
                catch
                {
                    Disconnect();
                    return;
                }

                // An empty datagram is delivered as an empty array and the loop goes on, unlike
                // the synchronous reads, which disconnect on zero length.
                data = ms.ToArray();
                Received?.Invoke(this,iep, data);

                // Checked again after the callback, so a handler that calls Disconnect stops the
                // loop.
                if(!IsConnected)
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

            // 固定写法,必须把端口开在0.0.0.0
            EndPoint remoteIP = LocalIP;
            EndPoint iep = null;

            // 接收数据
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }

                    // length only sizes the buffer: a single datagram is read and returned as
                    // received, so the result can be shorter than length.
                    int readLength = Client.ReceiveFrom(receiveBuffer, SocketFlags.None, ref remoteIP);
                    iep = remoteIP;
                    ms.Write(receiveBuffer, 0, readLength);
                    break;
                }
            }
            catch
            {
                // Any error, a timeout included, closes the socket and returns null.
                Disconnect();
                return null;
            }

            // 接收字节
            byte[] data = ms.ToArray();

            // 收到数据,通知回调
            Received?.Invoke(this, iep, data);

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
        public byte[] SendAndReceive(byte[] data, EndPoint remoteIp)
        {
            // 发送数据
            bool result = Send(data,remoteIp);

            // 发送失败
            if (!result) return null;

            // 接收缓存
            byte[] receiveBuffer = new byte[_receiveBuffer.Length];
            // A separate buffer the size of _receiveBuffer, so this call does not share the
            // background loop's buffer.
            using var ms = new MemoryStream();

            // 固定写法,必须把端口开在0.0.0.0
            EndPoint remoteIP = LocalIP;

            // 接收数据
            try
            {
                while (true)
                {
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }

                    int readLength = Client.ReceiveFrom(receiveBuffer, SocketFlags.None, ref remoteIP);
                    // The remoteIp parameter is replaced by the actual sender, so Received reports
                    // whoever answered, which may differ from the endpoint sent to; the caller's
                    // own variable is not changed since the parameter is not ref.
                    remoteIp = remoteIP;
                    ms.Write(receiveBuffer, 0, readLength);
                    break;
                }
            }
            catch
            {
                // An exception from Send is not caught and reaches the caller; a failure while
                // waiting for the reply closes the socket and returns null.
                Disconnect();
                return null;
            }

            // 接收字节
            byte[] buffer = ms.ToArray();

            // 收到数据,通知回调
            Received?.Invoke(this, remoteIp, buffer);

            // 判断是否失去连接
            if (buffer.Length == 0) Disconnect();

            // 返回
            return buffer;
        }
    }
}
