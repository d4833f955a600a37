using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game afresh in this process, as the player does, and plays commands through the player.
static class Play
{
    public static string DataDir;
    public static int ProxyPort = 1; // nothing listens there: the store can't be reached

    static Play()
    {
        HttpClient.DefaultProxy = new ProxyByPort();
        Loom.waitForWorkers = true;
    }

    class ProxyByPort : IWebProxy
    {
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) { return new Uri("http://127.0.0.1:" + ProxyPort); }
        public bool IsBypassed(Uri host) { return host.IsLoopback; }
    }

    // A fresh start; keepData starts again on the same save folder (a restart of the app).
    public static string Start(bool keepData = false)
    {
        Engine.Step(2); // the last run's saves finish first
        Engine.Reset();
        Player.Reset();
        ResetStatics();
        if (!keepData || DataDir == null)
        {
            DataDir = Path.Combine(Path.GetTempPath(), "pet-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Engine.ContentRoot = AppContext.BaseDirectory;
        return Capture(() =>
        {
            Engine.LoadFirstScene("StartScene");
            Engine.Step(10);
        });
    }

    // Runs player commands; returns what the game printed meanwhile.
    public static string Do(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string c in commands) Player.Execute(c);
        });
    }

    // Runs frames in real time until cond holds (for answers from outside the frame loop, such as HTTP).
    public static void WaitFor(Func<bool> cond, float seconds = 5f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!cond() && DateTime.Now < end)
        {
            System.Threading.Thread.Sleep(10);
            Engine.Step();
        }
    }

    public static string Screen()
    {
        return Player.ScreenText();
    }

    public static GameObject Find(string path)
    {
        return Player.Find(path);
    }

    // The window is on screen.
    public static bool Shown(string window)
    {
        return Screen().Contains("[window " + window + "]");
    }

    // The object is there and active.
    public static bool Active(string path)
    {
        GameObject go = Find(path);
        return go != null && go.activeInHierarchy;
    }

    static string Capture(Action a)
    {
        TextWriter old = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static void ResetStatics()
    {
        ConfigData.instance = new ConfigData();
        SetStatic(typeof(InternalMsgManager), "isFirstTime", false);
        GameData.curPlayer = null;
        GameData.data.Clear();
        GameData.curSlot = 0;
        GameData.isPetConnect = false;
        ClearCollections(typeof(FController), FController.Instance);
        ClearCollections(typeof(Loom), null);
        ClearCollections(typeof(UIManager), null);
        AndroidJavaObject.Calls.Clear();
        AndroidJavaObject.ShopItemAccessible = false;
    }

    static void SetStatic(Type t, string name, object value)
    {
        t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    static void ClearCollections(Type t, object target)
    {
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
        foreach (FieldInfo f in t.GetFields(flags))
        {
            IList list = f.GetValue(target) as IList;
            if (list != null) list.Clear();
            IDictionary dict = f.GetValue(target) as IDictionary;
            if (dict != null) dict.Clear();
        }
    }
}
