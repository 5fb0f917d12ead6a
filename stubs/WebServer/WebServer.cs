// Stands in for the game's web hosts: the CDN that serves the remote manifest (and the help pages),
// and the score web app that receives `record_time` reports. A small HTTP server on 127.0.0.1.
// Usage: WebServer PORT ROOT [--timeout SECONDS]   (PORT 0 = any free port)
// The port in use is printed on the first line of standard output. Requests come proxy-style
// (`GET http://host/path HTTP/1.1`, as a client sends through http_proxy) or plain with a Host
// header. GET http://HOST/PATH answers the file ROOT/HOST/PATH, 404 when there is none; any request
// whose path ends in record_time is appended (host, path and query) as a line to
// ROOT/record_time.log and answered 200. Stops when standard input closes or after the time limit.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class WebServer
{
    static string root;
    static readonly object logLock = new object();

    public static void Main(string[] args)
    {
        if (args.Length != 2 && !(args.Length == 4 && args[2] == "--timeout"))
        {
            Console.Error.WriteLine("usage: WebServer PORT ROOT [--timeout SECONDS]");
            Environment.Exit(2);
        }
        root = Path.GetFullPath(args[1]);
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        Task.Run(() => AcceptLoop(listener));

        Task stdinClosed = Task.Run(() => Console.In.ReadToEnd());
        Task limit = args.Length == 4
            ? Task.Delay(TimeSpan.FromSeconds(double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture)))
            : Task.Delay(Timeout.Infinite);
        Console.Error.WriteLine(Task.WaitAny(stdinClosed, limit) == 0
            ? "WebServer: standard input closed, stopping"
            : "WebServer: time limit reached, stopping");
        listener.Stop();
    }

    static async Task AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            if (requestLine.Length != 3) return;
            string host = null, line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                    host = line.Substring(5).Trim();
            }
            string target = requestLine[1];
            Uri uri;
            if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || uri.Scheme != "http")
            {
                if (host == null || !Uri.TryCreate("http://" + host + target, UriKind.Absolute, out uri))
                {
                    Respond(stream, 400, "Bad Request", null);
                    return;
                }
            }

            int status;
            byte[] body = null;
            if (uri.AbsolutePath.EndsWith("record_time"))
            {
                lock (logLock)
                    File.AppendAllText(Path.Combine(root, "record_time.log"), uri.Host + uri.PathAndQuery + "\n");
                status = 200;
            }
            else
            {
                string file = Path.GetFullPath(Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
                if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    status = 200;
                }
                else
                {
                    status = 404;
                }
            }
            Console.Error.WriteLine("WebServer: {0} {1} -> {2}", requestLine[0], uri, status);
            Respond(stream, status, status == 200 ? "OK" : "Not Found", body);
        }
    }

    static void Respond(Stream stream, int status, string reason, byte[] body)
    {
        body = body ?? new byte[0];
        byte[] head = Encoding.ASCII.GetBytes(string.Format(
            "HTTP/1.1 {0} {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n", status, reason, body.Length));
        stream.Write(head, 0, head.Length);
        stream.Write(body, 0, body.Length);
    }
}
