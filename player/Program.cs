// The start: does Unity's part for this game and no more. It builds the menu scene, then runs
// frames and reads commands from standard input, one to a line (the README lists them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Steamworks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Cleared by the quitting handler set in Build. The read loop in Main and the frames command
    /// both stop on it.
    /// </summary>
    public static bool running;

    public static void Main()
    {
        Build();
        for (string line; running && (line = Console.ReadLine()) != null;) Run(line);
        // Standard input ended while still running, so the game is quit here.
        if (running) Application.Quit();
    }

    // A new process: Steam and the scene start afresh.
    public static void Build()
    {
        // Shutdown comes first, so a rebuild starts with no lobbies and no invite handlers left
        // from an earlier build.
        SteamClient.Shutdown();
        Engine.Load("Menu", MenuScene.Build);
        running = true;
        Application.quitting += () => running = false;
    }

    public static void Run(string line)
    {
        List<string> args = Split(line);
        try
        {
            switch (args.FirstOrDefault())
            {
                case null: break;
                case "frames":
                    // frames N [seconds] runs N frames of the given length, or 0.02 s if none is
                    // given, so frames 50 covers one second. A quit along the way ends the run
                    // early.
                    for (int i = int.Parse(args[1]); i > 0 && running; i--) Engine.Frame(args.Count > 2 ? Number(args[2]) : 0.02f);
                    break;
                // Key names must match KeyCode's names exactly. An unknown one throws, and the
                // catch below logs it.
                case "keys": Input.SetKeys(args.Skip(1).Select(Enum.Parse<KeyCode>).ToArray()); break;
                case "mouse": Input.MoveMouse(Number(args[1]), Number(args[2])); break;
                case "zone":
                    var zone = Object.FindObjectsOfType<MenuManager>().First(m => m.networkType == Enum.Parse<MenuManager.NetwordType>(args[1]));
                    zone.transform.position = LocalPlayer().transform.position;
                    // A new trigger box, so that the next frame's physics sees the player enter it.
                    var box = zone.GetComponent<BoxCollider>();
                    // Pairs are kept per collider, so the new box counts as a fresh overlap even
                    // where the old one already touched the player. The destroyed box sends no
                    // exit.
                    Object.Destroy(box);
                    var newBox = zone.gameObject.AddComponent<BoxCollider>();
                    (newBox.isTrigger, newBox.center, newBox.size) = (true, box.center, box.size);
                    break;
                // invite NAME ID: the friend's name comes first, then the numeric id.
                case "invite": SteamMatchmaking.ReceiveInvite(new Friend(ulong.Parse(args[2]), args[1])); break;
                case "connect": NetworkManager.Singleton.ConnectClient(ulong.Parse(args[1])); break;
                case "rpc": NetworkManager.DeliverRpc(Named(args[1]), args[2], args.Skip(3).ToArray()); break;
                case "click": Click(args[1]); break;
                case "pick": Named(args[1]).GetComponent<TMP_Dropdown>().value = int.Parse(args[2]); break;
                case "show": Show(args.ElementAtOrDefault(1)); break;
                case "quit": Application.Quit(); break;
                default: throw new ArgumentException("Unknown command " + args[0]);
            }
        }
        catch (Exception e)
        {
            // Exceptions thrown inside a method run through reflection, as an rpc command is,
            // arrive wrapped in TargetInvocationException, so the inner one's message is logged.
            Debug.LogError((e is TargetInvocationException t ? t.InnerException : e).Message);
        }
    }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Splits on spaces. Double quotes group text that has spaces and are dropped, and a # outside
    /// quotes ends the line, so click "Join Game" # go gives click and Join Game.
    /// </summary>
    static List<string> Split(string line)
    {
        var args = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, inWord = false;
        foreach (char c in line + " ")
        {
            if (c == '"') { quoted = !quoted; inWord = true; }
            else if (c == '#' && !quoted) break;
            else if (c != ' ' || quoted) { word.Append(c); inWord = true; }
            else if (inWord) { args.Add(word.ToString()); word.Clear(); inWord = false; }
        }
        // Keeps a word cut short by # or by an unclosed quote: keys W#x gives keys and W.
        if (inWord) args.Add(word.ToString());
        return args;
    }

    // The local client's own player once it has spawned, the menu avatar before.
    static GameObject LocalPlayer() => Object.FindObjectsOfType<NetworkObject>().FirstOrDefault(o => o.CompareTag("Player") &&
        NetworkManager.Singleton.IsClient && o.OwnerClientId == NetworkManager.Singleton.LocalClientId)?.gameObject ?? MenuScene.menuAvatar;

    /// <summary>
    /// When several objects share a name, the first one FindObjectsOfType returns is used.
    /// </summary>
    static GameObject Named(string name) =>
        Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject ?? throw new ArgumentException("No active object " + name);

    // Clicks the active button named label, or the one on the card whose text shows label.
    static void Click(string label)
    {
        // Walks from the button up through its parents. The button matches by its own name, and
        // any object on the way matches by its text, so a card's text can pick the button on that
        // card.
        foreach (var button in Object.FindObjectsOfType<Button>())
            for (Transform t = button.transform; t != null; t = t.parent)
                if (t == button.transform && t.name == label || t.GetComponent<TMP_Text>()?.text == label)
                {
                    button.onClick.Invoke();
                    return;
                }
        throw new ArgumentException("No active button " + label);
    }

    static void Show(string name)
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", cursor " + Cursor.lockState);
        foreach (var t in Object.FindObjectsOfType<Transform>().Where(t => name == null || t.name == name))
        {
            Console.WriteLine(t.name + " at " + t.position + ", rotation " + t.rotation.eulerAngles);
            foreach (var c in t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)))
                Console.WriteLine("  " + c.GetType().Name + " " + string.Join(", ",
                    c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Format(f.GetValue(c)))));
        }
    }

    /// <summary>
    /// The string and dictionary cases come before IEnumerable, which would also match them. A line
    /// break inside a string prints as a backslash and n.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        string s => "\"" + s.Replace("\n", "\\n") + "\"",
        Object o => o.ToString(),
        IDictionary d => "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}",
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
        _ => value.ToString(),
    };
}
