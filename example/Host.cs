/*
 * The example host: the program's start. It loads a scene (0, or the one given as argument),
 * reads typed commands from standard input, one a line, feeds them to the game as a player's input
 * and prints what `show` and `list` ask for. The commands:
 *   click Type.Method [arg]      call what a button or dropdown of the scene calls
 *   type Type.field text         set an InputField's text, or a Slider, Toggle or Dropdown value
 *   key KeyCode [frames]         hold a key (Escape, Return, Space, W, S, A, D, Q, E, R, F, Z)
 *   mouse x y button [frames]    hold a mouse button (0 left, 1 right, 2 middle) at x, y
 *   look dx dy [frames]          move the mouse by dx, dy a frame
 *   wait seconds                 run the frames of that time
 *   show Type.field              print a Text's text, a value or an active flag; show PlayerPrefs.Key;
 *                                show Type.a.b goes on from that value
 *   list Type                    print the live objects holding Type, with position
 *   add Type [Type ...]          put a new object with those components into the running scene
 *   quit
 * Each command but show and list then runs a few frames (0.1 s), as a player's next look would.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fusion;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    // Frames run after a command, enough for a web request's answer to come back.
    private const int Settle = 5;
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadScene(args.Length > 0 ? int.Parse(args[0]) : 0);
        Engine.Run(0.1f);
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Execute(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }

    // Runs one command and returns what it prints.
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        try
        {
            return Command(words, line);
        }
        catch (Exception e)
        {
            return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message;
        }
    }

    private static string Command(string[] words, string line)
    {
        string[] target = words.Length > 1 ? words[1].Split('.') : new string[0];
        Func<int, int> count = index => words.Length > index ? int.Parse(words[index]) : 1;
        switch (words[0])
        {
            case "click":
                Component component = Find(target[0]);
                MethodInfo method = component.GetType().GetMethod(target[1], Members);
                object[] arguments = method.GetParameters().Select((p, i) => Convert.ChangeType(words[2 + i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                method.Invoke(component, arguments);
                return Frames(Settle);
            case "type":
                string text = words.Length > 2 ? line.Substring(line.IndexOf(words[1]) + words[1].Length + 1) : "";
                object field = Member(Find(target[0]), target[1]);
                if (field is InputField input)
                {
                    input.text = text;
                }
                else if (field is Slider slider)
                {
                    slider.value = float.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (field is Toggle toggle)
                {
                    toggle.isOn = text == "1" || text == "true" || text == "on";
                }
                else
                {
                    ((Dropdown)field).value = int.Parse(text);
                }
                return Frames(Settle);
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                return Hold(key, count(2));
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                return Hold(int.Parse(words[3]), count(4));
            case "look":
                Input.SetAxis("Mouse X", float.Parse(words[1], CultureInfo.InvariantCulture));
                Input.SetAxis("Mouse Y", float.Parse(words[2], CultureInfo.InvariantCulture));
                string looked = Frames(count(3));
                Input.SetAxis("Mouse X", 0);
                Input.SetAxis("Mouse Y", 0);
                return Join(looked, Frames(Settle - 1));
            case "wait":
                return Frames(Mathf.RoundToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.deltaTime));
            case "show":
                if (target[0] == "PlayerPrefs")
                {
                    return Describe(PlayerPrefs.Get(target[1]));
                }
                Type type = TypeNamed(target[0]);
                object shown = type.GetField(target[1], Members)?.IsStatic == true || type.GetProperty(target[1], Members)?.GetMethod.IsStatic == true
                    ? Member(type, null, target[1]) : Member(Find(target[0]), target[1]);
                foreach (string name in target.Skip(2))
                {
                    shown = Member(shown.GetType(), shown, name);
                }
                return Describe(shown);
            case "list":
                Type listed = TypeNamed(target[0]);
                return string.Join("\n", Object.FindObjectsOfType<Component>().Where(c => listed.IsInstanceOfType(c))
                    .Select(c => c.name + " " + c.transform.position));
            case "add":
                return Add(words.Skip(1).Select(TypeNamed).ToArray());
            case "quit":
                Engine.quitRequested = true;
                return "";
        }
        return "error: unknown command " + words[0];
    }

    // A new object of the running scene holding those components, its inspector references given
    // blanks as the scene builders give them, woken, and taken in by a running NetworkRunner.
    private static string Add(Type[] components)
    {
        GameObject added = new GameObject(components.Last().Name);
        added.SetActive(false);
        foreach (Type type in components)
        {
            added.AddComponent(type);
        }
        Scenes.Fill(added);
        added.SetActive(true);
        NetworkRunner runner = Object.FindObjectOfType<NetworkRunner>();
        if (added.GetComponent<NetworkObject>() != null && runner != null && runner.IsRunning)
        {
            runner.TakeIn(added);
        }
        return Frames(Settle);
    }

    private static string Join(string first, string second)
    {
        return string.Join("\n", new[] { first, second }.Where(s => s.Length > 0));
    }

    private static string Hold(object keyOrButton, int frames)
    {
        Input.SetKey(keyOrButton, true);
        string output = Frames(frames);
        Input.SetKey(keyOrButton, false);
        return Join(output, Frames(Settle - 1));
    }

    // Runs frames; a scene loaded on the way is told, and runs a frame so that its scripts start.
    private static string Frames(int count)
    {
        var told = new List<string>();
        for (int i = 0; i < count && !Engine.quitRequested; i++)
        {
            int loads = Engine.loads;
            Engine.Step();
            if (Engine.loads != loads)
            {
                Engine.Step();
                told.Add("scene " + Engine.scene);
            }
        }
        if (Engine.quitRequested)
        {
            told.Add("quit");
        }
        return string.Join("\n", told);
    }

    private static Type TypeNamed(string name)
    {
        return new[] { typeof(LoginManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .First(t => t.Name == name);
    }

    private static Component Find(string typeName)
    {
        Type type = TypeNamed(typeName);
        Component found = Object.FindObjectsOfType<Component>().FirstOrDefault(c => type.IsInstanceOfType(c));
        if (found == null)
        {
            throw new ArgumentException("no live " + typeName);
        }
        return found;
    }

    private static object Member(Component owner, string name)
    {
        return Member(owner.GetType(), owner, name);
    }

    private static object Member(Type type, object owner, string name)
    {
        FieldInfo field = type.GetField(name, Members);
        return field != null ? field.GetValue(owner) : type.GetProperty(name, Members).GetValue(owner);
    }

    private static string Describe(object value)
    {
        switch (value)
        {
            case null:
                return "null";
            case Text text:
                return text.text;
            case InputField input:
                return input.text;
            case TMPro.TMP_Text tmp:
                return tmp.text;
            case Slider slider:
                return slider.value.ToString(CultureInfo.InvariantCulture);
            case Toggle toggle:
                return toggle.isOn.ToString();
            case Dropdown dropdown:
                return dropdown.value + " " + dropdown.options.ElementAtOrDefault(dropdown.value)?.text;
            case Button button:
                return button.interactable ? "interactable" : "not interactable";
            case Image image:
                return "fill " + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture);
            case AudioSource audio:
                return (audio.isPlaying ? "playing " : "stopped ") + (audio.clip != null ? audio.clip.name : "");
            case GameObject gameObject:
                return gameObject.activeSelf ? "active" : "inactive";
            case Component component:
                return component.name + " " + component.transform.position;
            case float number:
                return number.ToString(CultureInfo.InvariantCulture);
        }
        return value.ToString();
    }
}
