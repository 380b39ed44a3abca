// The host: plays the Unity player's part. It registers the scene builders, loads "Main", then turns
// each line of standard input into frames, taps, touches and keys (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (line.Trim() != "" && Run(line.Trim()) is string answer && answer != "") Console.Write(answer.EndsWith("\n") ? answer : answer + "\n");
    }

    /// <summary>Registers both scenes and opens "Main", as the player does at launch.</summary>
    public static void Start()
    {
        SceneManager.AddSceneBuilder("Main", MainScene.Build);
        SceneManager.AddSceneBuilder("Game", GameScene.Build);
        SceneManager.LoadScene("Main");
        SceneManager.RunFrames(1);
    }

    /// <summary>Runs one command line; returns what it has to say, or an empty string.</summary>
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest(int i) => string.Join(" ", words.Skip(i));
        switch (words[0])
        {
            case "wait":
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    return "usage: wait SECONDS";
                SceneManager.RunFrames(Mathf.RoundToInt(seconds / 0.02f));
                return "";
            case "key":
                if (words.Length < 2 || !Enum.TryParse(words[1], true, out KeyCode key)) return "unknown key: " + rest(1);
                Input.keysDown.Add(key);
                SceneManager.RunFrames(1);
                return "";
            case "type":
                var field = words.Length > 1 ? FindObject(words[1])?.GetComponent<InputField>() : null;
                if (field == null) return "no input field named " + rest(1);
                field.text = rest(2);
                return "";
            case "down":
            case "drag":
            case "up":
                return Touch(words);
            case "show":
                return words.Length > 1 ? (FindObject(words[1]) is GameObject g ? Show(g, 0) : "no object named " + words[1])
                    : string.Concat(Engine.objects.Where(o => o.transform.parent == null && o.activeSelf).Select(o => Show(o, 0)));
        }
        int dot = words[0].IndexOf('.');
        if (dot < 0) return "unknown command: " + line;
        string target = words[0].Substring(0, dot), member = words[0].Substring(dot + 1);
        var type = typeof(Main).Assembly.GetTypes().FirstOrDefault(t => t.Name == target || t.FullName == target);
        if (type != null) return Tap(type, member, words.Skip(1).ToArray());
        if (member == "SetActive" && FindObject(target) is GameObject obj && words.Length > 1 && bool.TryParse(words[1], out bool on))
        {
            obj.SetActive(on);
            return "";
        }
        return "unknown command or object: " + line;
    }

    /// <summary>
    /// A tap on a button bound to Type.Method: calls it on the first active component of that type, while
    /// the button recorded for it, if any, is active and interactable.
    /// </summary>
    static string Tap(Type type, string name, string[] args)
    {
        var component = Engine.components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
        if (component == null) return "no active " + type.Name;
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == name);
        if (method == null) return "no method " + type.Name + "." + name;
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // The last string parameter takes the rest of the line, spaces included.
            string arg = i >= args.Length ? null : parameters[i].ParameterType == typeof(string) && i == parameters.Length - 1
                ? string.Join(" ", args.Skip(i)) : args[i];
            values[i] = Parse(arg, parameters[i].ParameterType);
        }
        if (SceneKit.Buttons.TryGetValue(type.Name + "." + name, out var buttons) && buttons(values) is IEnumerable<GameObject> shown
            && !shown.Any(b => b != null && b.activeInHierarchy && (b.GetComponent<Button>() is not Button button || button.interactable)))
            return "the button for " + type.Name + "." + name + " can't be pressed now";
        try { method.Invoke(component, values); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        return "";
    }

    static object Parse(string arg, Type type)
    {
        if (type == typeof(string)) return arg;
        if (typeof(GameObject) == type) return arg == null ? null : FindObject(arg);
        if (typeof(Component).IsAssignableFrom(type)) return arg == null ? null : FindObject(arg)?.GetComponent(type);
        if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A touch at screen point X,Y on that object's pointer handlers; it also moves Input.mousePosition.</summary>
    static string Touch(string[] words)
    {
        var g = words.Length > 1 ? FindObject(words[1]) : null;
        if (g == null || words.Length < 4) return "usage: down|drag|up OBJECT X Y";
        var point = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
        Input.mousePosition = point;
        var data = new PointerEventData(null) { position = point };
        foreach (var c in g.components.ToArray())
            try
            {
                if (words[0] == "down" && c is IPointerDownHandler d) d.OnPointerDown(data);
                if (words[0] == "drag" && c is IDragHandler h) h.OnDrag(data);
                if (words[0] == "up" && c is IPointerUpHandler u) u.OnPointerUp(data);
            }
            catch (Exception e) { Debug.LogException(e); }
        return "";
    }

    /// <summary>The first object of that name, active ones first.</summary>
    public static GameObject FindObject(string name) =>
        Engine.objects.Where(o => !o.destroyed && o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

    /// <summary>The active objects under g, with the text and images a player would see.</summary>
    static string Show(GameObject g, int depth)
    {
        if (!g.activeSelf) return "";
        string line = new string(' ', depth * 2) + g.name;
        if (g.GetComponent<Text>() is Text t) line += " \"" + t.text + "\"";
        if (g.GetComponent<InputField>() is InputField f) line += " [" + f.text + "]";
        if (g.GetComponent<Image>() is Image i && i.enabled)
            line += " <" + (i.sprite == null ? "" : i.sprite.name) + (i.fillAmount < 1 ? " " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + ">";
        return line + "\n" + string.Concat(g.transform.children.Select(c => Show(c.gameObject, depth + 1)));
    }
}
