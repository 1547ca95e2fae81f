// Stand-in for the SysDiag update catalog server, which can't be had: a tiny HTTP server on
// 127.0.0.1 that serves the files of one folder (the manifest and the installer it names).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateCatalog;

/// <summary>
/// Answers GET /name with the file of that name in the folder (404 for anything else), one
/// request per connection. Port 0 takes a free port; Address tells which.
/// </summary>
public sealed class UpdateCatalogServer : IDisposable
{
    private readonly string folder;
    private readonly TcpListener listener;

    public UpdateCatalogServer(string folder, int port = 0)
    {
        this.folder = Path.GetFullPath(folder);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = AcceptAsync();
    }

    public Uri Address => new($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");

    public void Dispose() => listener.Stop();

    private async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception exception) when (exception is SocketException or ObjectDisposedException)
            {
                return;
            }

            _ = ServeAsync(client);
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            using StreamReader reader = new(stream, Encoding.ASCII, false, 1024, leaveOpen: true);
            string[] request = (await reader.ReadLineAsync() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
            {
            }

            string path = request.Length > 1 ? Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(request[1].TrimStart('/')))) : folder;
            byte[]? body = request[0] == "GET" && path.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(path) ? File.ReadAllBytes(path) : null;
            string head = body is null
                ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                : $"HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
            await stream.WriteAsync(body ?? []);
        }
    }
}
