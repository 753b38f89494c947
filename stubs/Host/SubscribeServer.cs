// Stand-in for the studio's newsletter subscribe server: a small HTTP server on this machine that
// keeps the addresses it is sent and answers "1" for a well-formed new address, an error text
// otherwise. The host maps the code's address (studio.example) to it through STANDIN_HOSTS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public static class SubscribeServer
{
    static HttpListener listener;
    static readonly HashSet<string> addresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Starts the server once, unless STANDIN_HOSTS already points studio.example elsewhere.</summary>
    public static void EnsureRunning()
    {
        string hosts = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "";
        if (listener != null || (";" + hosts).Contains(";studio.example="))
        {
            return;
        }
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Environment.SetEnvironmentVariable("STANDIN_HOSTS", (hosts.Length > 0 ? hosts + ";" : "") + "studio.example=127.0.0.1:" + port);
        Task.Run(Serve);
    }

    static async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string answer = Subscribe(context.Request.Url.AbsolutePath, body);
            Console.WriteLine("[SubscribeServer] " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body + " -> " + answer);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static string Subscribe(string path, string body)
    {
        if (path != "/sendy/subscribe")
        {
            return "Unknown request.";
        }
        var fields = new Dictionary<string, string>();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
        }
        fields.TryGetValue("email", out string email);
        if (string.IsNullOrEmpty(email) || !fields.ContainsKey("list"))
        {
            return "Some fields are missing.";
        }
        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            return "Invalid email address.";
        }
        lock (addresses)
        {
            return addresses.Add(email) ? "1" : "Already subscribed.";
        }
    }
}
