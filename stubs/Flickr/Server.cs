// Stand-in for Flickr's REST API: answers flickr.photos.search on 127.0.0.1 from photos.txt
// (id|owner|secret|server|farm|title|tags). It holds no accounts and takes any api_key.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Flickr;

public static class Server
{
    public static void Main(string[] args)
    {
        Console.WriteLine("Flickr stand-in listening on 127.0.0.1:" + Start(int.Parse(args[0])));
        Thread.Sleep(Timeout.Infinite);
    }

    // Serves on 127.0.0.1:port, 0 for a free one, and returns the port
    public static int Start(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async delegate
        {
            while (true) _ = Answer(await listener.AcceptTcpClientAsync());
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    // Answers a request, in proxy form or not
    private static async Task Answer(TcpClient client)
    {
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream);
            NameValueCollection query = HttpUtility.ParseQueryString(new Uri(new Uri("http://api.flickr.com"), (await reader.ReadLineAsync()).Split(' ')[1]).Query);
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
            {
            }
            byte[] body = Encoding.UTF8.GetBytes(Reply(query["method"], query["text"]));
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n").Concat(body).ToArray());
        }
    }

    // The photos whose title or tags hold the text, ignoring case
    private static string Reply(string method, string text)
    {
        // Only titles and tags are matched, and every match comes back as one page whatever page
        // or per_page asks for, unlike Flickr, whose text search also covers descriptions and
        // pages its results.
        string[][] photos = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "photos.txt")).Select(l => l.Split('|').Select(SecurityElement.Escape).ToArray())
            .Where(p => (p[5] + " " + p[6]).Contains(text ?? "", StringComparison.OrdinalIgnoreCase)).ToArray();
        return method != "flickr.photos.search" ? Fail(112, "Method \"" + method + "\" not found")
            : string.IsNullOrEmpty(text) ? Fail(3, "Parameterless searches have been disabled. Please use flickr.photos.getRecent instead.")
            : "<rsp stat=\"ok\"><photos page=\"1\" pages=\"1\" perpage=\"100\" total=\"" + photos.Length + "\">" + string.Concat(photos.Select(p => string.Format(
                "<photo id=\"{0}\" owner=\"{1}\" secret=\"{2}\" server=\"{3}\" farm=\"{4}\" title=\"{5}\" ispublic=\"1\" isfriend=\"0\" isfamily=\"0\" />", p))) + "</photos></rsp>";
    }

    private static string Fail(int code, string message)
    {
        return "<rsp stat=\"fail\"><err code=\"" + code + "\" msg=\"" + SecurityElement.Escape(message) + "\" /></rsp>";
    }
}
