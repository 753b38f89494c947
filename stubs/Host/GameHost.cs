// Stand-in for the host program (the engine's player on the device): it creates the game's start
// object, runs frames through the engine stand-in and takes a player's commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameHost
{
    /// <summary>Everything printed since the host started (stand-ins and the game print to standard output).</summary>
    public readonly StringBuilder Output = new StringBuilder();
    public GameState Game { get; private set; }

    public static GameHost Start(string dataDir)
    {
        var host = new GameHost();
        Console.SetOut(new TeeWriter(StandardOut, host.Output));
        SubscribeServer.EnsureRunning();
        EngineHost.Reset(Path.GetFullPath(dataDir));
        host.Game = new GameObject("GameState").AddComponent<GameState>();
        for (int i = 0; i < 600 && !GameState.loadSequenceDone; i++)
        {
            EngineHost.Frame();
        }
        return host;
    }

    static readonly TextWriter StandardOut = Console.Out;

    public void Wait(float seconds) { EngineHost.Run(seconds); }

    public void Key(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Frame();
        EngineHost.SetKey(key, false);
        EngineHost.Frame();
    }

    public void Hold(KeyCode key, float seconds)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Run(seconds);
        EngineHost.Frame(); // still down on the frame where S seconds have passed
        EngineHost.SetKey(key, false);
        EngineHost.Frame();
    }

    /// <summary>An NGUI press and click on the active object named X, or else the active one whose label reads X.</summary>
    public bool Tap(string target)
    {
        GameObject go = Order(UnityEngine.Object.FindObjectsOfType<Transform>()).FirstOrDefault(t => t.name == target)?.gameObject;
        if (!go)
        {
            UILabel label = ActiveLabels().FirstOrDefault(l => l.text == target);
            if (label)
            {
                go = label.gameObject;
                if (!go.GetComponent<UIEventListener>() && go.transform.parent)
                {
                    go = go.transform.parent.gameObject;
                }
            }
        }
        if (!go)
        {
            Console.WriteLine("[host] nothing to tap: " + target);
            return false;
        }
        if (UICamera.disableInput)
        {
            Console.WriteLine("[host] input is disabled");
            return false;
        }
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(go, "OnPress", false);
        UICamera.Notify(go, "OnClick", null);
        EngineHost.Frame();
        return true;
    }

    public void Type(string text)
    {
        UIInput input = Order(UnityEngine.Object.FindObjectsOfType<UIInput>()).FirstOrDefault();
        if (input)
        {
            // Sets the whole value in one step, with no keystrokes and no selection. In NGUI, a
            // UIInput takes typed text only while it is selected.
            input.value = text;
        }
        EngineHost.Frame();
    }

    /// <summary>The texts of the active labels, the topmost screen's first.</summary>
    public string Show()
    {
        var sb = new StringBuilder();
        NGUIScreen_Base top = NGUIManager.TopMostScreen();
        sb.AppendLine("[show] topmost: " + (top ? top.name : "none"));
        foreach (UILabel label in ActiveLabels())
        {
            if (!string.IsNullOrEmpty(label.text))
            {
                sb.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " / "));
            }
        }
        Console.Write(sb.ToString());
        return sb.ToString();
    }

    public void Focus(bool on)
    {
        EngineHost.SetFocus(on);
        EngineHost.Frame();
    }

    public void Net(bool on)
    {
        EngineHost.SetReachable(on);
        EngineHost.Frame();
    }

    /// <summary>The game is opened from notification N: it comes back from the background with that intent.</summary>
    public void Notification(int id)
    {
        EngineHost.SetFocus(false);
        EngineHost.SetLaunchIntent(id, LocalNotification.ScheduledTitle(id));
        Focus(true);
    }

    /// <summary>Runs one command line; false when the player quits.</summary>
    public bool Execute(string line)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return true;
        }
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            Run(parts[0], arg, line);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("[host] bad command: " + line);
        }
        return parts[0] != "quit" && !EngineHost.QuitRequested;
    }

    void Run(string command, string arg, string line)
    {
        switch (command)
        {
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "tap": Tap(arg); break;
            case "type": Type(arg); break;
            case "key": Key(Enum.Parse<KeyCode>(arg, true)); break;
            case "hold":
                string[] held = arg.Split(' ');
                Hold(Enum.Parse<KeyCode>(held[0], true), float.Parse(held[1], CultureInfo.InvariantCulture));
                break;
            case "show": Show(); break;
            case "focus": Focus(arg == "on"); break;
            case "net": Net(arg == "on"); break;
            case "notification": Notification(int.Parse(arg)); break;
            case "quit": break;
            default: Console.WriteLine("[host] unknown command: " + line); break;
        }
    }

    IEnumerable<UILabel> ActiveLabels()
    {
        return Order(UnityEngine.Object.FindObjectsOfType<UILabel>());
    }

    /// <summary>The topmost screen's objects first, the rest after.</summary>
    static IEnumerable<T> Order<T>(IEnumerable<T> items) where T : Component
    {
        NGUIScreen_Base top = NGUIManager.TopMostScreen();
        return items.OrderBy(c => top && c.transform.IsChildOf(top.transform) ? 0 : 1);
    }

    class TeeWriter : TextWriter
    {
        readonly TextWriter first;
        readonly StringBuilder second;
        public TeeWriter(TextWriter first, StringBuilder second) { this.first = first; this.second = second; }
        public override Encoding Encoding => first.Encoding;
        public override void Write(char value) { first.Write(value); lock (second) second.Append(value); }
        public override void Write(string value) { first.Write(value); lock (second) second.Append(value); }
        public override void WriteLine(string value) { Write(value + Environment.NewLine); }
    }
}
