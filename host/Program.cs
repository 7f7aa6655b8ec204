using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part: the device's data folder, the settings, the scenes, and the frames from
/// scene 0 on. The log goes to the console.
///   Host [--data DIR] [--port N | --server URL] [--frames N] [--agree]
/// --agree stands in for the player on the legal screen: it ticks the box and presses Play.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        string server = null;
        int frames = int.MaxValue;
        bool agree = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": dataPath = Path.GetFullPath(args[++i]); break;
                case "--port": server = "http://127.0.0.1:" + args[++i] + "/"; break;
                case "--server": server = args[++i]; break;
                case "--frames": frames = int.Parse(args[++i]); break;
                case "--agree": agree = true; break;
                default: Console.Error.WriteLine("Host [--data DIR] [--port N | --server URL] [--frames N] [--agree]"); return 2;
            }
        }

        EngineHost.Reset(dataPath);
        if (server != null)
        {
            Scenes.Settings.serverAddressLive = server;
        }
        Scenes.RegisterAll();
        EngineHost.LoadFirstScene();
        while (!EngineHost.quitRequested && EngineHost.frameCount < frames)
        {
            EngineHost.Step();
            if (agree)
            {
                Scenes.AgreeLegal();
            }
        }
        Console.WriteLine("Frame " + EngineHost.frameCount + ": scene " + SceneManager.GetActiveScene().name
            + ", window " + (WindowManager.Instance == null ? "none" : WindowManager.Instance.GetCurrentWindowId() ?? "none")
            + (EngineHost.quitRequested ? " (quit)" : ""));
        return 0;
    }
}
