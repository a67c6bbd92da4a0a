// Stand-in for the game's web servers (game log, cross-promotion, GDPR, IP-to-country): answers by path on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

public class GameServer : IDisposable
{
    static readonly byte[] BlankPng = MakePng();

    readonly HttpListener listener = new HttpListener();
    readonly string country;
    Task loop;

    public string Url { get; private set; }
    public List<string> Log { get; } = new List<string>();
    // A path answered as a failing server does: 500 with an HTML error page.
    public string Failing { get; set; }

    // Port 0 takes a free port (for tests); Url tells which.
    public GameServer(int port, string country)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        this.country = country;
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
    }

    public void Start()
    {
        listener.Start();
        loop = Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Write("error " + e.Message);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string path = request.Url.AbsolutePath;
        NameValueCollection form = ReadForm(request);
        StringBuilder line = new StringBuilder(request.HttpMethod + " " + request.Url.PathAndQuery);
        foreach (string key in form.AllKeys)
            line.Append(" " + key + "=" + form[key]);
        Write(line.ToString());

        if (path.EndsWith(".png", StringComparison.Ordinal))
        {
            // Every .png path gets the same blank 1x1 image, whatever file it names.
            Send(context.Response, BlankPng, "image/png");
            return;
        }
        string json;
        if (path == Failing)
        {
            context.Response.StatusCode = 500;
            Send(context.Response, Encoding.UTF8.GetBytes("<html><body><h1>500 Internal Server Error</h1></body></html>"), "text/html");
            return;
        }
        if (path == "/log_ng/" || path == "/log_ng/payment")
        {
            string kind = path.EndsWith("payment", StringComparison.Ordinal) ? "payment" : "session";
            // Log reports are only written to Log and the console and always answered ok; nothing
            // is stored or checked.
            Write("log " + kind + " received: " + form["reqData"]);
            json = "{\"result\":\"ok\"}";
        }
        else if (path == "/ff_xpm/get_xpm_info")
        {
            // The cross-promotion answer is fixed apart from the app key echoed into the link and
            // this server's own address in the URLs.
            json = "{\"show_on\":1,\"data_version\":{\"table_version\":1},\"xpm_url\":\"" + Url + "ff_xpm/link?app=" + form["app_key"]
                + "\",\"xpm_image_info\":{\"app_id\":1,\"url\":\"" + Url + "ff_xpm/image/"
                + "\",\"icon_name\":\"xpm_icon.png\",\"front_popup_name\":\"xpm_popup.png\",\"banner_name\":\"xpm_banner.png\"}}";
        }
        else if (path == "/common/gdpr_info")
        {
            // The same fixed consent record comes back for every request.
            json = "{\"id\":1,\"status\":2,\"text_1\":\"Consent text from the GDPR server stand-in.\","
                + "\"text_2\":\"Ticking the box agrees to the privacy policy.\"}";
        }
        else if (path == "/json/" || path == "/json")
        {
            // The country is the one given to the constructor, whatever address the request comes
            // from.
            json = "{\"status\":\"success\",\"countryCode\":\"" + country + "\"}";
        }
        else
        {
            context.Response.StatusCode = 404;
            json = "{\"result\":\"unknown path\"}";
        }
        Send(context.Response, Encoding.UTF8.GetBytes(json), "application/json");
    }

    static void Send(HttpListenerResponse response, byte[] body, string type)
    {
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    // Form fields from a url-encoded or multipart body.
    static NameValueCollection ReadForm(HttpListenerRequest request)
    {
        if (!request.HasEntityBody)
            return new NameValueCollection();
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        string type = request.ContentType ?? string.Empty;
        if (!type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            return HttpUtility.ParseQueryString(body);
        NameValueCollection form = new NameValueCollection();
        string boundary = "--" + type.Substring(type.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
        foreach (string part in body.Split(boundary))
        {
            Match m = Regex.Match(part, "name=\"([^\"]*)\"[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*)\\r\\n$", RegexOptions.Singleline);
            if (m.Success)
                form.Add(m.Groups[1].Value, m.Groups[2].Value);
        }
        return form;
    }

    void Write(string line)
    {
        lock (Log)
            Log.Add(line);
        Console.WriteLine("[server] " + line);
    }

    public void Dispose()
    {
        if (listener.IsListening)
            listener.Stop();
        listener.Close();
        loop?.Wait(1000);
    }

    // A valid 1x1 white RGBA PNG: signature, IHDR, zlib IDAT, IEND, each chunk with its CRC-32.
    static byte[] MakePng()
    {
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            z.Write(new byte[] { 0, 255, 255, 255, 255 });
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(MemoryStream png, string type, byte[] data)
    {
        byte[] typed = new byte[4 + data.Length];
        Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
        data.CopyTo(typed, 4);
        BigEndian(png, (uint)data.Length);
        png.Write(typed);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        BigEndian(png, ~crc);
    }

    static void BigEndian(MemoryStream s, uint v)
    {
        s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
    }
}
