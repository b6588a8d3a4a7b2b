/*
 * Wraps a System.IO.Ports serial port with open, close, write and read calls, each in a blocking
 * and a task-based form, and reports activity through the Opened, Closed, Writed and Readed
 * delegates. The port settings are plain properties that Open copies into a new SerialPort each
 * time, so they must be set before opening. Writes open the port on demand. Reads run as an
 * endless loop on a thread or task, fetch a fixed byte count, or pair a write with the reply that
 * follows it; the loop and reply reads end a message after a 100 ms quiet gap, and any read
 * failure closes the port.
 */
using Common.Net.Extensions;
using System.IO.Ports;

namespace Common.Net.Com;

public class ComClient : IDisposable
{
    public System.Action<ComClient> Opened;
    public System.Action<ComClient> Closed;
    public System.Action<ComClient, byte[]> Writed;
    public System.Action<ComClient, byte[]> Readed;
    /// <summary>
    /// False when no port exists yet, because Client stays null until the first Open.
    /// </summary>
    public bool IsOpen => Client?.IsOpen == true;
    public Guid Id { get; }
    public string PortName { get; set; } = "COM1";
    public int BaudRate { get; set; } = 9_600;
    public Parity Parity { get; set; } = Parity.None;
    public int DataBits { get; set; } = 8;
    public StopBits StopBits { get; set; } = StopBits.One;
    /// <summary>
    /// Open replaces this with a new instance each time; Close disposes it but keeps the reference,
    /// so IsOpen then reads false.
    /// </summary>
    public SerialPort Client { get; set; }
    /// <summary>
    /// Milliseconds, copied to the port in Open; a blocking read that waits this long without data
    /// throws TimeoutException, which Read() treats as an idle period.
    /// </summary>
    public int WriteTimeout { get; set; } = 10_000;
    public int ReadTimeout { get; set; } = 10_000;
    /// <summary>
    /// Scratch buffer of 8196 bytes shared by Read(), ReadAsync(), WriteAndRead and
    /// WriteAndReadAsync; the fixed-length reads allocate their own buffer instead.
    /// </summary>
    private readonly byte[] _readBuffer = new byte[8196];

    public ComClient()
    {
        // Assigned once per instance and never changed; nothing else in this class reads it.
        Id = Guid.NewGuid();
    }

    public void Open()
    {
        // A second Open is a no-op, so changed settings take effect only after Close and a new
        // Open.
        if (IsOpen) return;
        Client = new(PortName, BaudRate, Parity, DataBits, StopBits);
        Client.ReadTimeout = ReadTimeout;
        Client.WriteTimeout = WriteTimeout;
        // Neither handshake line is asserted when the port opens.
        Client.DtrEnable = false;
        Client.RtsEnable = false;
        Client.Open();
        // Opened fires only when the port reports open after Client.Open returns; if Client.Open
        // throws, the exception reaches the caller and no event fires.
        if (IsOpen) Opened?.Invoke(this);
    }

    public async Task OpenAsync()
        => await Task.Run(Open);

    public void OpenAndRead()
    {
        Open();
        // Read() runs its endless loop on a new thread, so Readed and Closed handlers are called
        // from that thread.
        if (IsOpen)
            new Thread(Read).Start();
    }

    public async Task OpenAndReadAsync()
    {
        await OpenAsync();
        // The ReadAsync task is not awaited: this method completes once the read loop first
        // yields, and the loop keeps running afterwards.
        if (IsOpen)
            ReadAsync();
    }

    public void Close()
    {
        // SafeClose runs on both paths so any port object is released, but Closed is raised only
        // when the port was actually open.
        if (!IsOpen)
        {
            Client.SafeClose();
            return;
        }
        Client.SafeClose();
        Closed?.Invoke(this);
    }

    public async Task CloseAsync()
        => await Task.Run(Close);

    public void Dispose()
        => Close();

    public bool Write(byte[] data)
    {
        // A closed port is opened before writing; the bool result is the open state after the
        // write, not a byte count.
        if (!IsOpen) Open();
        Client.BaseStream.Write(data);
        Writed?.Invoke(this, data);
        return IsOpen;
    }

    public async Task<bool> WriteAsync(byte[] data)
    {
        if (!IsOpen) await OpenAsync();
        await Client.BaseStream.WriteAsync(data);
        Writed?.Invoke(this, data);
        return IsOpen;
    }

    public void Read()
    {
        // Each outer pass builds one message in a fresh MemoryStream. The inner loop reads what is
        // available, waits 100 ms, and stops when nothing more has arrived, so bytes separated by
        // less than that gap join one message. Example: 20 bytes, then 10 more 50 ms later, give
        // one Readed call with 30 bytes; a burst 300 ms after that starts a new message.
        while (true)
        {
            using MemoryStream memoryStream = new();
            try
            {
                while (true)
                {
                    if (!IsOpen)
                    {
                        Close();
                        return;
                    }
                    // A break condition on the line closes the port and ends the loop, just as a
                    // closed port does.
                    if (Client.BreakState)
                    {
                        Close();
                        return;
                    }
                    int readLength = Client.BaseStream.Read(_readBuffer);
                    memoryStream.Write(_readBuffer, 0, readLength);
                    Thread.Sleep(100);
                    if (Client.BytesToRead == 0) break;
                }
            }
            catch (TimeoutException)
            {
                // ReadTimeout elapsed: any bytes gathered in this pass are dropped and a new pass
                // begins, so the loop survives idle periods.
                continue;
            }
            catch
            {
                // Any other error closes the port and ends the loop without raising Readed.
                Close();
                break;
            }
            var result = memoryStream.ToArray();
            Readed?.Invoke(this, result);
        }
    }

    public async Task ReadAsync()
    {
        // Same framing as Read(), but there is no separate timeout case: every exception closes
        // the port and ends the loop.
        while (true)
        {
            using MemoryStream memoryStream = new();
            try
            {
                while (true)
                {
                    if (!IsOpen)
                    {
                        await CloseAsync();
                        return;
                    }
                    if (Client.BreakState)
                    {
                        await CloseAsync();
                        return;
                    }
                    var readLength = await Client.BaseStream.ReadAsync(_readBuffer);
                    await memoryStream.WriteAsync(_readBuffer, 0, readLength);
                    await Task.Delay(100);
                    if (Client.BytesToRead == 0) break;
                }
            }
            catch
            {
                await CloseAsync();
                break;
            }
            var result = memoryStream.ToArray();
            Readed?.Invoke(this, result);
        }
    }

    /// <summary>
    /// Collects exactly length bytes, or returns null if the port closes, breaks or fails first.
    /// </summary>
    public byte[] Read(int length)
    {
        var readBuffer = new byte[length];
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsOpen)
                {
                    Close();
                    return null;
                }
                if (Client.BreakState)
                {
                    Close();
                    return null;
                }
                // Each read asks only for the bytes still missing, so the total never passes
                // length. Example: with length 10, a first read of 6 leaves a request for 4, and
                // the loop ends when the stream holds 10.
                int readLength = Client.BaseStream.Read(readBuffer, 0, length - (int)memoryStream.Length);
                memoryStream.Write(readBuffer, 0, readLength);
                Thread.Sleep(100);
                if (memoryStream.Length == length) break;
            }
        }
        catch
        {
            Close();
            return null;
        }
        var result = memoryStream.ToArray();
        // Readed fires with the assembled block before it is returned, so handlers see the same
        // bytes as the caller.
        Readed?.Invoke(this, result);
        return result;
    }

    public async Task<byte[]> ReadAsync(int length)
    {
        var readBuffer = new byte[length];
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsOpen)
                {
                    await CloseAsync();
                    return null;
                }
                if (Client.BreakState)
                {
                    await CloseAsync();
                    return null;
                }
                var readLength = await Client.BaseStream.ReadAsync(readBuffer.AsMemory(0, length - (int)memoryStream.Length));
                await memoryStream.WriteAsync(readBuffer, 0, readLength);
                await Task.Delay(100);
                if (memoryStream.Length == length) break;
            }
        }
        catch
        {
            await CloseAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Readed?.Invoke(this, result);
        return result;
    }

    /// <summary>
    /// Sends data, then gathers the reply with the same quiet-gap rule as Read(); null means the
    /// write left the port closed, or the port closed, broke or failed while reading.
    /// </summary>
    public byte[] WriteAndRead(byte[] data)
    {
        var writeResult = Write(data);
        if (!writeResult) return null;
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsOpen)
                {
                    Close();
                    return null;
                }
                if (Client.BreakState)
                {
                    Close();
                    return null;
                }
                int readLength = Client.BaseStream.Read(_readBuffer);
                memoryStream.Write(_readBuffer, 0, readLength);
                Thread.Sleep(100);
                if (Client.BytesToRead == 0) break;
            }
        }
        catch
        {
            Close();
            return null;
        }
        var result = memoryStream.ToArray();
        Readed?.Invoke(this, result);
        return result;
    }

    /// <summary>
    /// Async form of WriteAndRead; any exception while reading the reply closes the port and yields
    /// null.
    /// </summary>
    public async Task<byte[]> WriteAndReadAsync(byte[] data)
    {
        var writeResult = await WriteAsync(data);
        if (!writeResult) return null;
        using MemoryStream memoryStream = new();
        try
        {
            while (true)
            {
                if (!IsOpen)
                {
                    await CloseAsync();
                    return null;
                }
                if (Client.BreakState)
                {
                    await CloseAsync();
                    return null;
                }
                var readLength = await Client.BaseStream.ReadAsync(_readBuffer);
                await memoryStream.WriteAsync(_readBuffer, 0, readLength);
                await Task.Delay(100);
                if (Client.BytesToRead == 0) break;
            }
        }
        catch
        {
            await CloseAsync();
            return null;
        }
        var result = memoryStream.ToArray();
        Readed?.Invoke(this, result);
        return result;
    }
}
