/*
 * A console entry point that runs one of three demos picked by the first argument and returns 0,
 * or prints usage and returns 1. "net" starts a TCP echo server and a UDP echo socket on one
 * loopback port, then sends the text once through the current and the Legacy TCP and UDP clients
 * and prints each reply. "cv" runs QR and face detection on an image and writes the annotated
 * result. "frame" builds the frame services against PostgreSQL, checks the Admin password hash and
 * prints the permission tree.
 */
using System.Net;
using System.Text;
using Common.Frame;
using Common.Frame.Enums;
using Common.Frame.Models.Account;
using Common.Frame.Services.Account;
using Common.Net.Tcp;
using Common.Net.Udp;
using Common.OpenCv;
using Common.Utility.Helper;
using Microsoft.Extensions.DependencyInjection;
using OpenCvSharp;

switch (args.FirstOrDefault())
{
    // The text is every argument after the port joined with spaces; arguments that join to an
    // empty string fall through to the usage message.
    case "net" when args.Length > 2 && string.Join(' ', args.Skip(2)) != "":
        Net(int.Parse(args[1]), string.Join(' ', args.Skip(2)));
        return 0;
    case "cv" when args.Length > 2:
        Cv(args[1], args[2]);
        return 0;
    case "frame" when args.Length > 1:
        // With no third argument the password checked is "123456".
        await Frame(args[1], args.Length > 2 ? args[2] : "123456");
        return 0;
    default:
        Console.WriteLine("usage: net <port> <text...> | cv <image> <output> | frame <connection string> [password]");
        return 1;
}

// 回显服务：TCP 与 UDP 各发送一次并打印回复，再经 Common.Net.Legacy 各发送一次
static void Net(int port, string text)
{
    var endPoint = new IPEndPoint(IPAddress.Loopback, port);
    var bytes = Encoding.UTF8.GetBytes(text);
    using var server = new TcpServer { LocalIP = endPoint };
    // Each accepted TCP connection echoes every non-empty payload back to the same client.
    server.Accepted += (s, client) => client.Received += (c, data) => { if (data.Length > 0) c.Send(data); };
    server.StartAndAccept();
    // TCP and UDP ports are separate, so the UDP echo can bind the same loopback port as the TCP
    // server.
    using var echo = new UdpClient { LocalIP = endPoint };
    echo.Received += (u, remote, data) => { if (data.Length > 0) u.Send(data, remote); };
    echo.ConnectAndReceive();

    using (var client = new TcpClient { RemoteIP = endPoint })
    {
        client.Connect();
        Console.WriteLine($"tcp: {Encoding.UTF8.GetString(client.SendAndReceive(bytes))}");
    }
    // Port 0 lets the OS choose a free local port, so the sender does not clash with the echo
    // socket.
    using (var sender = new UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) })
    {
        Console.WriteLine($"udp: {Encoding.UTF8.GetString(sender.SendAndReceive(bytes, endPoint))}");
    }
    using (var client = new Common.Net.Legacy.Tcp.TcpClient { RemoteIP = endPoint })
    {
        client.Connect();
        Console.WriteLine($"legacy tcp: {Encoding.UTF8.GetString(client.SendAndReceive(bytes))}");
    }
    using (var sender = new Common.Net.Legacy.Udp.UdpClient { LocalIP = new IPEndPoint(IPAddress.Loopback, 0) })
    {
        Console.WriteLine($"legacy udp: {Encoding.UTF8.GetString(sender.SendAndReceive(bytes, endPoint))}");
    }
    // Shuts both echo endpoints down explicitly before the using declarations dispose them at
    // method exit.
    server.Stop();
    echo.Disconnect();
}

// 二维码与人脸检测，输出标注后的图片
static void Cv(string image, string output)
{
    using Mat frame = Cv2.ImRead(image);
    // Face detection runs on the QR-annotated frame, so the output image carries both sets of
    // markings.
    var (qrFrame, text) = CvHelper.QrCodeDetect(frame);
    var (faceFrame, faces) = CvHelper.FaceDetect(qrFrame);
    Console.WriteLine($"qr: {text}");
    Console.WriteLine($"faces: {faces}");
    Cv2.ImWrite(output, faceFrame);
}

// 初始化框架数据，校验管理员并打印权限菜单树
static async Task Frame(string connectionString, string password)
{
    var services = new ServiceCollection();
    services.AddFrameService(options =>
    {
        options.DatabaseType = DatabaseType.PostgreSql;
        options.ConnectionString = connectionString;
    });
    // Called on the service collection before the provider is built.
    services.ResetFrameData();
    using var provider = services.BuildServiceProvider();
    using var scope = provider.CreateScope();
    var user = await scope.ServiceProvider.GetRequiredService<IUserService>().GetEntityByUsernameAsync("Admin");
    // The stored Password is compared with SecurityHelper.HashMD5 of the given password.
    Console.WriteLine($"user: {user.Username}, password ok: {user.Password == SecurityHelper.HashMD5(password)}");
    var menus = await scope.ServiceProvider.GetRequiredService<IPermissionService>().GetPermissionModelsAsync(user.Id);
    Print(menus, 0);
}

static void Print(IEnumerable<PermissionModel> menus, int level)
{
    foreach (var menu in menus)
    {
        Console.WriteLine($"{new string(' ', level * 2)}{menu.Name} {menu.Target}");
        // Recurses into Children with two more spaces of indent per level.
        Print(menu.Children, level + 1);
    }
}
