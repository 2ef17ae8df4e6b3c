using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the host example as a user would, against the spreadsheet stand-in on loopback.</summary>
public static class Scene
{
    public static readonly string Url;
    public static readonly string DeadUrl;

    static Scene()
    {
        int port = FreePort();
        SheetsServer.Start(port);
        Url = "http://127.0.0.1:" + port + "/v4/spreadsheets/YOUR_SPREADSHEET_ID/values/";
        DeadUrl = "http://127.0.0.1:" + FreePort() + "/v4/spreadsheets/YOUR_SPREADSHEET_ID/values/";
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Starts the host at the menu with a fresh cache file, sends the lines, returns what it printed.</summary>
    public static string Run(params string[] lines)
    {
        FreshPrefs();
        Host.sheetsUrl = Url;
        return Capture(() =>
        {
            Host.Begin();
            Array.ForEach(lines, Host.Send);
        });
    }

    public static void FreshPrefs()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);
    }

    /// <summary>One side's rows as type, quantity pairs, a row added before each after the first, then its morale multiplier.</summary>
    public static IEnumerable<string> Army(string side, string morale, params int[] units)
    {
        string n = side == "Red" ? "1" : "2";
        for (int k = 0; k < units.Length / 2; k++)
        {
            if (k > 0) yield return "AddUnit" + n + " AddInput";
            yield return side + "Row#" + k + " SetType " + units[2 * k];
            yield return side + "Row#" + k + " SetQuantity " + units[2 * k + 1];
        }
        yield return "AddUnit" + n + " SetMoraleMultiplier " + morale;
    }

    public static string Send(params string[] lines) => Capture(() => Array.ForEach(lines, Host.Send));

    public static string Capture(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        try { action(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    /// <summary>The k-th object of that name in creation order, shown or not.</summary>
    public static T Get<T>(string name, int k = 0) where T : Component
        => GameObject.all.Where(g => g.name == name).ElementAt(k).GetComponent<T>();

    public static bool Shown(string name, int k = 0) => GameObject.all.Where(g => g.name == name).ElementAt(k).activeInHierarchy;
}
