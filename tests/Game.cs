using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using cn.sharesdk.unity3d;
using com.unity3d.player;
using SimpleFramework;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, against stubs/server's files served on 127.0.0.1.</summary>
static class Game
{
    public const string ListPath = "/MonsterBook/Version/monster_serverlist.xml";
    public static readonly Dictionary<string, string> Files = new Dictionary<string, string>();
    public static string Root;
    public static int Port;
    public static LuaScriptMgr Lua;
    static HttpListener listener;

    public static string Data { get { return Util.DataPath; } }

    static void Serve()
    {
        // One listener serves every test in the run. Later calls only change the Files overrides.
        if (listener != null) return;
        // Walks up from the test binaries until the folder holding stubs/server is found.
        for (Root = AppContext.BaseDirectory; !Directory.Exists(Root + "/stubs/server"); Root = Path.GetDirectoryName(Root.TrimEnd('/'))) { }
        Root += "/stubs/server";
        // Binding port 0 lets the system choose a free port. The probe is released so that
        // HttpListener can take the same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath, text;
                // A Files entry takes precedence over the file on disk. A path found in neither
                // gives 404.
                byte[] body = Files.TryGetValue(path, out text) ? System.Text.Encoding.UTF8.GetBytes(text) : File.Exists(Root + path) ? File.ReadAllBytes(Root + path) : null;
                if (body == null) context.Response.StatusCode = 404;
                else context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>A fresh start; ready: the resources are current and consent was given before.</summary>
    public static void Start(bool ready = true, Func<string, string> serverList = null, string consent = "True")
    {
        Serve();
        Files.Clear();
        Files[ListPath] = (serverList ?? (s => s))(File.ReadAllText(Root + ListPath).Replace("127.0.0.1:8642", "127.0.0.1:" + Port));
        // A new temporary data folder for each start, so saves, scripts and consent never carry
        // over between tests.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
        Environment.SetEnvironmentVariable("WWW_HOSTS", "203.0.113.10=127.0.0.1:" + Port);
        Engine.FixedStep = 0.05f;
        Application.platform = RuntimePlatform.Android;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ShareSDK.NextAnswer = ResponseState.Success;
        UnityPlayerActivity.NextPaidReceipt = null;
        // Copying the Lua scripts and writing ResourceVersion 2 lets the game treat its resources
        // as current and skip the download.
        if (ready)
        {
            foreach (string file in Directory.GetFiles(Root + "/Resource/Android/lua", "*.lua", SearchOption.AllDirectories))
            {
                string target = Data + Path.GetRelativePath(Root + "/Resource/Android", file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.WriteAllText(Data + "ResourceVersion.txt", "2");
        }
        // Consent is written only together with ready resources. A null consent leaves the
        // question open.
        if (ready && consent != null) File.WriteAllText(Data + "PrivacyAndAgreementSetting.txt", consent);
        // Removes the previous test's objects so that Player.Start builds a fresh scene.
        foreach (GameObject root in Engine.Roots) UnityEngine.Object.Destroy(root);
        Player.Start();
        Frames(1);
    }

    /// <summary>Starts, consents and presses Start: Lua runs and, with no account, the login buttons show.</summary>
    public static void ToLogin(bool record = true)
    {
        Start();
        Until(() => Shown("StartGameButton"));
        Click("StartGameButton");
        Lua = Singleton<Facade>.Instance.GetManager<LuaScriptMgr>("LuaScriptMgr");
        // Without the recorder the real Lua handlers of GameManager run.
        if (!record) return;
        // Replaces each listed GameManager function with one that records "name arg ...", each
        // argument passed through tostring. GetCalls returns the record joined by ';' and empties
        // it.
        File.WriteAllText(Data + "lua/Recorder.lua", @"Calls = {}
for _, name in ipairs({'EnterGame', 'Update', 'OnShareResult', 'OnApplicationPause', 'VungleAdViewed', 'GuangdiantongAdViewed', 'IAPSuccess', 'IAPFailed',
        'OnLogReceived', 'OnForceUserLogout', 'Bind3rdBeforeLogin', 'DoCertification', 'DoCertificationBeforeLogin', 'SkipCertification', 'PostLogin'}) do
    GameManager[name] = function(...)
        local call = {name}
        for i = 1, select('#', ...) do call[#call + 1] = tostring((select(i, ...))) end
        Calls[#Calls + 1] = table.concat(call, ' ')
    end
end
function GetCalls() local calls = table.concat(Calls, ';') Calls = {} return calls end");
        Lua.DoFile("Recorder");
    }

    /// <summary>The Lua calls recorded since the last look, as "name arg ...;...", Update left out.</summary>
    public static string Calls()
    {
        // Update is recorded every frame, so it is dropped to keep the comparisons short.
        return string.Join(";", ((string)Lua.CallFunction("GetCalls")[0]).Split(';').Where(c => c != "Update"));
    }

    public static void Until(Func<bool> done, double seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // Fails after the limit (15 s by default) instead of looping forever. The sleep gives
            // background HTTP tasks time to finish.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Engine.Frame();
            Thread.Sleep(1);
        }
    }

    /// <summary>Runs frames for that many real seconds, as the player does.</summary>
    public static void Wait(double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public static bool Shown(string name) { return GameObject.Find(name) != null; }
    public static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
    public static string Console(Action action)
    {
        StringWriter output = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(output);
        // Console.Out is restored even when the action throws.
        try { action(); } finally { System.Console.SetOut(old); }
        return output.ToString();
    }

    /// <summary>
    /// Asserts first, so a hidden button fails with its name instead of a silent click.
    /// </summary>
    public static void Click(string name) { Assert.True(Shown(name), name + " is not shown"); Player.Command("click " + name); }
}
