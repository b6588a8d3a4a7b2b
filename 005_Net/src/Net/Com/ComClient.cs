/*
 * Wraps a serial port as a client that opens on demand, writes byte arrays, and reads replies
 * either on a background loop or synchronously, reporting each step through delegate callbacks.
 * Reads group bytes into one message by reading, pausing 100 ms, and stopping once the port
 * reports no pending bytes, so a message is whatever arrives before a quiet gap rather than
 * anything marked in the data. Send opens the port itself, while the reads expect it already open.
 * The background loop and SendAndReceive both fill the same _receiveBuffer. Any read failure
 * closes the port, except a timeout in the background loop, which only restarts the wait.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

using Common.Net.Legacy.Extensions;

namespace Common.Net.Legacy.Com
{
    public class ComClient : IDisposable
    {
        // 连接成功回调
        public Action<ComClient> Connected;

        // 连接关闭回调
        public Action<ComClient> Disconnected;

        // 发送回调(comclient,字节)
        public Action<ComClient, byte[]> Sent;

        // 接收回调(comclient,字节)
        public Action<ComClient,byte[]> Received;

        // 连接状态
        public bool IsConnected => Client?.IsOpen??false;

        // 客户端标识
        public Guid Id { get; }

        // 客户端
        public SerialPort Client { get; set; }

        // 端口名称
        public string PortName { get; set; } = "COM1";

        // 波特率
        public int BaudRate { get; set; } = 9600;

        // 奇偶性
        public Parity Parity { get; set; } = Parity.None;

        // 数据位
        public int DataBits { get; set; } = 8;

        // 停止位
        public StopBits StopBits { get; set; } = StopBits.One;

        // 读取超时
        public int ReadTimeout { get; set; } = 10 * 1000;

        // 写入超时
        public int WriteTimeout { get; set; } = 10 * 1000;

        // 接受缓冲
        private readonly byte[] _receiveBuffer = new byte[8196];

        /// <summary>
        /// Each instance gets its own Guid so callers can tell clients apart in the shared
        /// callbacks.
        /// </summary>
        public ComClient()
        {
            Id = Guid.NewGuid();
        }

        public void Connect()
        {
            // Calling again while the port is open does nothing, so Connected fires once per open.
            if (IsConnected) return;

            // A new port object is built on every connect, so settings changed after a disconnect
            // take effect here; if Open throws, the exception propagates, Client keeps the
            // unopened port and Connected is not raised.
            Client = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits)
            {
                ReadTimeout = ReadTimeout,
                WriteTimeout = WriteTimeout
            };
            Client.Open();

            Connected?.Invoke(this);
        }

        public async Task ConnectAsync()
        {
            // Runs the blocking Connect on a thread-pool thread; an exception from Open surfaces
            // when the task is awaited.
            await Task.Run(() => Connect());
        }

        public void ConnectAndReceive()
        {
            Connect();

            // The receive loop gets its own thread and runs until the port is closed, a break
            // state is seen, or a non-timeout error occurs.
            new Thread(() => Receive()).Start();
        }

        public void Disconnect()
        {
            // When the port is not open it is still released, but Disconnected is not raised, so
            // the callback fires only on a change from open to closed; SafeClose accepts a null
            // Client.
            if (!IsConnected)
            {
                Client.SafeClose();
                return;
            }

            // 断开清理对象
            Client.SafeClose();

            Disconnected?.Invoke(this);
        }

        public async Task DisconnectAsync()
        {
            await Task.Run(() => Disconnect());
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
            Client.BaseStream.Write(data, 0, data.Length);
            // Sent fires only after Write returns, so a write timeout or port error throws out of
            // Send first; the result is whether the port is still open after the write.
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
                // 接收缓存
                using var ms = new MemoryStream();

                // 块接收
                byte[] data;
                // Worked case: a first read returns 200 bytes, the 100 ms pause lets 100 more
                // arrive, BytesToRead is 100 so the loop reads again, then BytesToRead is 0 and
                // one 300-byte message is raised.
                try
                {
                    while (true)
                    {
                        // Checked before each read so the loop ends when another thread has closed
                        // the port.
                        if (!IsConnected)
                        {
                            Disconnect();
                            return;
                        }

                        // 状态断开
                        if (Client.BreakState)
                        {
                            // A break condition on the line ends the session just like a closed
                            // port.
                            Disconnect();
                            return;
                        }

                        // 读取数据
                        int readLength = Client.BaseStream.Read(_receiveBuffer, 0, _receiveBuffer.Length);
                        ms.Write(_receiveBuffer, 0, readLength);

                        // 等待缓冲读取
                        Thread.Sleep(100);
                        if (Client.BytesToRead == 0)
                        {
                            break;
                        }
                    }
                }
                catch (TimeoutException)
                {
                    // A read that waits longer than ReadTimeout lands here; the next outer pass
                    // starts a new MemoryStream, so any bytes gathered in this pass are dropped,
                    // and waiting resumes.
                    continue;
                }
                catch
                {
                    // Any other failure, such as the port being closed under a blocking read,
                    // releases the port and ends the loop.
                    Disconnect();
                    return;
                }

                // 读取一段消息报
                data = ms.ToArray();

                // 收到数据,通知回调
                Received?.Invoke(this, data);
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
            // Collects exactly length bytes, asking each read only for the remainder so it never
            // takes bytes of the next message; e.g. with length 10 and a first read of 6, the next
            // read asks for 4.
            using var ms = new MemoryStream();

            // 循环接收
            try
            {
                while (true)
                {
                    // 会话丢失
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }

                    // 状态断开
                    if (Client.BreakState)
                    {
                        Disconnect();
                        return null;
                    }

                    // 读取数据
                    int readLength = Client.BaseStream.Read(receiveBuffer, 0, length - (int)ms.Length);
                    // Each chunk is copied out right away, so reading into offset 0 every time is
                    // enough.
                    ms.Write(receiveBuffer, 0, readLength);
                    Thread.Sleep(100);
                    if (ms.Length == length)
                    {
                        break;
                    }
                }
            }
            catch
            {
                // Unlike the background loop, a timeout also lands here, so waiting longer than
                // ReadTimeout for the remaining bytes closes the port and returns null.
                Disconnect();
                return null;
            }

            // 接收字节
            byte[] data = ms.ToArray();

            // 收到数据,通知回调
            Received?.Invoke(this, data);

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

            // 循环接收
            try
            {
                // Uses the same quiet-gap framing as Receive(); an exception from Send is not
                // caught and reaches the caller, while failures while waiting for the reply close
                // the port and return null.
                while (true)
                {
                    // 会话丢失
                    if (!IsConnected)
                    {
                        Disconnect();
                        return null;
                    }

                    // 状态断开
                    if (Client.BreakState)
                    {
                        Disconnect();
                        return null;
                    }

                    // 读取数据
                    int readLength = Client.BaseStream.Read(_receiveBuffer, 0, _receiveBuffer.Length);
                    ms.Write(_receiveBuffer, 0, readLength);
                    Thread.Sleep(100);
                    if (Client.BytesToRead == 0)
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

            // 返回
            return buffer;
        }
    }
}
