using Common.Net.Extensions;
using System.IO.Ports;

namespace Common.Net.Com;

public class ComClient : IDisposable
{
    public System.Action<ComClient> Opened;
    public System.Action<ComClient> Closed;
    public System.Action<ComClient, byte[]> Writed;
    public System.Action<ComClient, byte[]> Readed;
    public bool IsOpen => Client?.IsOpen == true;
    public Guid Id { get; }
    public string PortName { get; set; } = "COM1";
    public int BaudRate { get; set; } = 9_600;
    public Parity Parity { get; set; } = Parity.None;
    public int DataBits { get; set; } = 8;
    public StopBits StopBits { get; set; } = StopBits.One;
    public SerialPort Client { get; set; }
    public int WriteTimeout { get; set; } = 10_000;
    public int ReadTimeout { get; set; } = 10_000;
    private readonly byte[] _ReadBuffer = new byte[8196];

    public ComClient()
    {
        Id = Guid.NewGuid();
    }

    public void Open()
    {
        if (IsOpen) return;
        Client = new(PortName, BaudRate, Parity, DataBits, StopBits);
        Client.ReadTimeout = ReadTimeout;
        Client.WriteTimeout = WriteTimeout;
        Client.DtrEnable = false;
        Client.RtsEnable = false;
        Client.Open();
        if (IsOpen) Opened?.Invoke(this);
    }

    public async Task OpenAsync()
        => await Task.Run(Open);

    public void OpenAndRead()
    {
        Open();
        if (IsOpen)
            new Thread(Read).Start();
    }

    public async Task OpenAndReadAsync()
    {
        await OpenAsync();
        if (IsOpen)
            ReadAsync();
    }

    public void Close()
    {
        if (!IsOpen) return;
        Client.SafeClose();
        Closed?.Invoke(this);
    }

    public async Task CloseAsync()
        => await Task.Run(Close);

    public void Dispose()
        => Close();

    public bool Write(byte[] data)
    {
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
                    if (Client.BreakState)
                    {
                        Close();
                        return;
                    }
                    int WritedLength = Client.BaseStream.Read(_ReadBuffer);
                    memoryStream.Write(_ReadBuffer, 0, WritedLength);
                    Thread.Sleep(100);
                    if (Client.BytesToRead == 0) break;
                }
            }
            catch (TimeoutException)
            {
                continue;
            }
            catch
            {
                Close();
                break;
            }
            var result = memoryStream.ToArray();
            Readed?.Invoke(this, result);
        }
    }

    public async Task ReadAsync()
    {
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
                    var WritedLength = await Client.BaseStream.ReadAsync(_ReadBuffer);
                    await memoryStream.WriteAsync(_ReadBuffer, 0, WritedLength);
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

    public byte[] Read(int length)
    {
        var ReadBuffer = new byte[length];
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
                int WritedLength = Client.BaseStream.Read(ReadBuffer, 0, length - (int)memoryStream.Length);
                memoryStream.Write(ReadBuffer, 0, WritedLength);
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
        Readed?.Invoke(this, result);
        return result;
    }

    public async Task<byte[]> ReadAsync(int length)
    {
        var ReadBuffer = new byte[length];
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
                var WritedLength = await Client.BaseStream.ReadAsync(ReadBuffer.AsMemory(0, length - (int)memoryStream.Length));
                await memoryStream.WriteAsync(ReadBuffer, 0, WritedLength);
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

    public byte[] WriteAndRead(byte[] data)
    {
        var WriteResult = Write(data);
        if (!WriteResult) return null;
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
                int WritedLength = Client.BaseStream.Read(_ReadBuffer);
                memoryStream.Write(_ReadBuffer, 0, WritedLength);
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

    public async Task<byte[]> WriteAndReadAsync(byte[] data)
    {
        var WriteResult = await WriteAsync(data);
        if (!WriteResult) return null;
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
                var WritedLength = await Client.BaseStream.ReadAsync(_ReadBuffer);
                await memoryStream.WriteAsync(_ReadBuffer, 0, WritedLength);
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
