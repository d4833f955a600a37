// Stand-in for the firmware server that UISetting.CheckUpdate asks and HTTPDownLoad downloads from: one firmware
// file and its version, served on 127.0.0.1; starting it points the game's FIRMWARE_SERVER_URL at it.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class FirmwareServer
{
    public readonly string Version;
    public readonly byte[] Firmware;
    public readonly string Root;
    readonly HttpListener listener = new HttpListener();

    public FirmwareServer(string version, byte[] file)
    {
        Version = version;
        Firmware = file;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Root = "http://127.0.0.1:" + port + "/firmware/";
        listener.Prefixes.Add(Root);
        listener.Start();
        Environment.SetEnvironmentVariable("FIRMWARE_SERVER_URL", Root + "adminfunc.php");
        new Thread(Serve) { IsBackground = true }.Start();
    }

    // The player's: FIRMWARE_SERVER=VERSION[,FILE] starts one (without FILE, 200 made-up bytes).
    public static FirmwareServer FromEnvironment()
    {
        string spec = Environment.GetEnvironmentVariable("FIRMWARE_SERVER");
        if (string.IsNullOrEmpty(spec))
        {
            // No server: the game's address still points at this machine, where nothing answers.
            if (Environment.GetEnvironmentVariable("FIRMWARE_SERVER_URL") == null)
            {
                Environment.SetEnvironmentVariable("FIRMWARE_SERVER_URL", "http://127.0.0.1:1/firmware/adminfunc.php");
            }
            return null;
        }
        string[] parts = spec.Split(new[] { ',' }, 2);
        byte[] file = new byte[200];
        for (int i = 0; i < file.Length; i++) file[i] = (byte)(i * 7 + 3);
        FirmwareServer server = new FirmwareServer(parts[0], parts.Length > 1 ? File.ReadAllBytes(parts[1]) : file);
        Debug.Log("[firmware server] " + server.Root + " version " + server.Version + ", " + server.Firmware.Length + " bytes");
        return server;
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }
            try { Answer(ctx.Request, ctx.Response); }
            catch (Exception) { }
            finally { ctx.Response.Close(); }
        }
    }

    protected virtual void Answer(HttpListenerRequest req, HttpListenerResponse res)
    {
        if (req.Url.AbsolutePath.EndsWith("/adminfunc.php") && req.HttpMethod == "POST")
        {
            NameValueCollection form = ParseForm(new StreamReader(req.InputStream).ReadToEnd());
            System.Version asked, have = System.Version.Parse(Version);
            string answer = form["action"] != "check_update_firmware" ? "error"
                : System.Version.TryParse(form["firmware_version"], out asked) && asked < have ? Root + "OTA.bin" : "false";
            byte[] text = Encoding.UTF8.GetBytes(answer);
            res.OutputStream.Write(text, 0, text.Length);
        }
        else if (req.Url.AbsolutePath.EndsWith("/OTA.bin"))
        {
            long from = 0;
            string range = req.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                from = long.Parse(range.Substring(6).Split('-')[0]);
                res.StatusCode = 206;
                res.AddHeader("Content-Range", "bytes " + from + "-" + (Firmware.Length - 1) + "/" + Firmware.Length);
            }
            res.ContentLength64 = Firmware.Length - from;
            if (req.HttpMethod != "HEAD")
            {
                res.OutputStream.Write(Firmware, (int)from, Firmware.Length - (int)from);
            }
        }
        else
        {
            res.StatusCode = 404;
        }
    }

    static NameValueCollection ParseForm(string body)
    {
        NameValueCollection form = new NameValueCollection();
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }
}
