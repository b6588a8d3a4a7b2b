/*
 * Shared helpers for the network tests: a ten-second ceiling for every awaited signal, a free
 * loopback endpoint, UTF-8 conversions, TaskCompletionSource signals and a socat-backed serial
 * pair.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Back.Tests.Net;

public static class NetHelper
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary> A free loopback endpoint for TCP or UDP. </summary>
    public static IPEndPoint FreeEndPoint()
    {
        // Binding to port 0 lets the OS pick an unused port. The socket is disposed on return,
        // which frees the port for the caller to bind with TCP or UDP.
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        return new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)socket.LocalEndPoint).Port);
    }

    public static byte[] Bytes(string text) => Encoding.UTF8.GetBytes(text);

    /// <summary>
    /// Null passes through, so a null Receive result can still be asserted as text.
    /// </summary>
    public static string Text(byte[] data) => data == null ? null : Encoding.UTF8.GetString(data);

    /// <summary>
    /// Continuations run asynchronously, so a handler calling TrySetResult on a client's receive
    /// thread doesn't run the awaiting test code inline on that thread.
    /// </summary>
    public static TaskCompletionSource<T> Signal<T>() => new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary> Two linked pseudo-terminals from socat, standing in for a serial device: (port, device end). </summary>
    public static (string Port, string Device, Process Socat) SerialPair()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string port = Path.Combine(dir, "port"), device = Path.Combine(dir, "device");
        var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={device}");
        var watch = Stopwatch.StartNew();
        while (!(File.Exists(port) && File.Exists(device)) && watch.Elapsed < Wait) Thread.Sleep(20);
        return (port, device, socat);
    }
}
