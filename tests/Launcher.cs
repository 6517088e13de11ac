using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The launcher as a user starts it: the scene that example/ builds, run by the stand-in's player
/// through its typed commands. Each one starts from no PlayerPrefs and leaves no files behind.
/// </summary>
public sealed class Launcher : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly string machineLanguage = Environment.GetEnvironmentVariable("LANG");
    public readonly StringWriter output = new StringWriter();

    /// <param name="systemLanguage">The machine's locale (LANG) for this run.</param>
    public Launcher(string systemLanguage = "en_US.UTF-8")
    {
        Environment.SetEnvironmentVariable("LANG", systemLanguage);
        Console.SetOut(output);
        Player.Unload();
        PlayerPrefs.DeleteAll();
        Start();
    }

    /// <summary>A new run of the program: the statics start over, the PlayerPrefs stay.</summary>
    public void Start()
    {
        Player.Unload();
        typeof(Localization).GetField("_language", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
        typeof(WindowManager).GetField("lastRefresh", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, default(DateTime));
        typeof(WindowManager).GetField("skipCanClose", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        ((System.Collections.IList)typeof(WindowManager).GetField("ums", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        RentavexVersionManager.launcherDisabled = false;
        Logger.ClearLog();
        Player.Load(Program.Build);
    }

    public string Do(string command) { return Player.Command(command); }

    public T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public UpdaterManager Game { get { return Find<UpdaterManager>(); } }

    /// <summary>The text that `show` prints for that path, or null when it isn't shown.</summary>
    public string Text(string path)
    {
        string prefix = "text   " + path + ": ";
        return Do("show").Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).FirstOrDefault();
    }

    public bool Shows(string path)
    {
        string screen = Do("show");
        return screen.Contains(" " + path + " ") || screen.Contains(" " + path + ":");
    }

    /// <summary>Runs frames until the condition holds, ten seconds at most.</summary>
    public void Until(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Do("frames 1");
            Thread.Sleep(20);
        }
        Assert.True(condition());
    }

    public void Dispose()
    {
        Player.Unload();
        PlayerPrefs.DeleteAll();
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("LANG", machineLanguage);
        foreach (string dir in new[] { Path.Combine(AppContext.BaseDirectory, "app"), Application.dataPath })
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
    }
}

/// <summary>An HTTP server on 127.0.0.1 that answers every request with one body.</summary>
public sealed class Server : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    /// <param name="declaredLength">A Content-Length above the body's length cuts the answer short.</param>
    public Server(byte[] body, int status = 200, long declaredLength = -1)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/IFSCL.zip";
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    context.Response.StatusCode = status;
                    context.Response.ContentLength64 = declaredLength >= 0 ? declaredLength : body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    if (declaredLength > body.Length)
                        context.Response.Abort();
                    else
                        context.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Dispose() { listener.Close(); }
}
