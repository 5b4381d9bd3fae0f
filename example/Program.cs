// The start: builds the scene of the WaterWays scripts, as the engine would load it, and plays it on the
// engine stand-in, one frame for each command typed on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WaterWays;

string line;
Example.BuildScene();
// ReadLine gives null at the end of input, which ends the loop; no frame runs before the first
// command is read.
while ((line = Console.ReadLine()) != null)
    Console.WriteLine(Example.Command(line));

public static class Example
{
    /// <summary>
    /// The camera scripts all sit on "Main Camera", where Call finds them by type; the boat is a
    /// separate object whose Rigidbody the loop moves by its velocity.
    /// </summary>
    public static void BuildScene()
    {
        // Must come first: each GameObject below adds itself to the scene list that Reset clears.
        PlayerLoop.Reset();
        GameObject camera = new GameObject("Main Camera");
        Island island = camera.AddComponent<Island>();
        ImpactPoints impacts = camera.AddComponent<ImpactPoints>();
        camera.AddComponent<Ports>();
        CloudsTextureScript clouds = camera.AddComponent<CloudsTextureScript>();
        BoatWake wake = camera.AddComponent<BoatWake>();
        camera.AddComponent<TestShapeGradient>();
        island.IslandImage = new GameObject("Island Image").AddComponent<RawImage>();
        Serialize(clouds, "cloudsImage", new GameObject("Clouds Image").AddComponent<RawImage>());
        Serialize(island, "IslandCS", Compute("Island"));
        Serialize(island, "ShoreBakerCS", Compute("ShoreBaker"));
        Serialize(impacts, "impactPointsShader", Compute("ImpactPoints"));
        Serialize(clouds, "CloudsCS", Compute("Clouds"));
        // Shader.Find gives null if no .shader file declares this name, and the Material
        // constructor then throws.
        Serialize(clouds, "cloudsMaterial", new Material(Shader.Find("WaterWays/CloudsRadius")));
        Serialize(wake, "boatWakeShader", Compute("BoatWake"));

        GameObject boat = new GameObject("Boat");
        Rigidbody rb = boat.AddComponent<Rigidbody>();
        BoatScript boatScript = boat.AddComponent<BoatScript>();
        GameObject forcePosition = new GameObject("Force Position");
        forcePosition.transform.parent = boat.transform;
        // One unit behind the boat along its own z axis: the world position is the boat's position
        // plus the boat's rotation applied to (0, 0, -1).
        forcePosition.transform.localPosition = new Vector3(0, 0, -1);
        Serialize(boatScript, "forcePosition", forcePosition.transform);
        Serialize(boatScript, "cam", camera.transform);
        Serialize(boatScript, "rb", rb);
        Serialize(boatScript, "maxAcceleration", 10f);
        Serialize(boatScript, "maxDeceleration", 10f);
        Serialize(boatScript, "maxSteeringAngle", 30f);
    }

    // As the engine's serializer does: the value goes to the field of that name, private or not.
    static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static ComputeShader Compute(string name) => new ComputeShader(Path.Combine(Application.dataPath, "WaterWays", "Shaders", name + ".compute"));

    // Runs one typed command and returns what it prints: that frame's record, or one line saying what is wrong.
    public static string Command(string line)
    {
        // The command word plus the rest kept whole: "axis Mouse X 0.5" gives "axis" and "Mouse X
        // 0.5"; an empty line gives one empty word, which falls to default.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        Action events = null;
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "key": Input.PressKey(Enum.Parse<KeyCode>(arg)); break;
                // "mouse 100 200" sets x to 100 and y to 200; a missing number throws
                // IndexOutOfRangeException, which is caught below.
                case "mouse": Input.mousePosition = new Vector3(Number(arg, 0), Number(arg, 1), 0); break;
                case "click": Input.PressMouseButton(int.Parse(arg) is int b && b >= 0 && b <= 2 ? b : throw new FormatException()); break;
                case "scroll": Input.mouseScrollDelta = new Vector2(0, Number(arg, 0)); break;
                case "axis":
                    // The last space splits off the value, so the axis name may hold spaces; with
                    // no space, Substring(0, -1) throws ArgumentOutOfRangeException, which is
                    // caught as an ArgumentException.
                    int split = arg.LastIndexOf(' ');
                    Input.SetAxis(arg.Substring(0, split), Number(arg.Substring(split + 1), 0));
                    break;
                // Only builds the action; it runs in the next frame before Update, where any
                // exception it throws is recorded.
                case "call": events = Call(arg); break;
                case "select": PlayerLoop.selected = GameObject.Find(arg) ?? throw new ArgumentException("no object " + arg); break;
                case "wait": frames = int.Parse(arg) is int n && n > 0 ? n : throw new FormatException(); break;
                default: throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
        {
            // Only these parse and argument errors become this line; any other exception leaves
            // Command.
            return $"unknown command or wrong argument: {line} ({e.Message})";
        }
        List<string> record = null;
        // Each Frame returns a new list, so "wait 3" prints only the third frame's record.
        for (int i = 0; i < frames; i++) record = PlayerLoop.Frame(i == 0 ? events : null);
        // Frame has already counted its frame, so the first command after BuildScene prints "frame
        // 1".
        return $"frame {Time.frameCount}\n  " + string.Join("\n  ", record);
    }

    /// <summary>
    /// Splits on runs of spaces and reads the word at index with a dot as the decimal mark,
    /// whatever the system culture.
    /// </summary>
    static float Number(string arg, int index) => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[index], CultureInfo.InvariantCulture);

    // What a button or slider wired in a scene does: a public method of a scene component, with a float or one of its textures.
    static Action Call(string arg)
    {
        string[] parts = arg.Split(' ', 2), names = parts[0].Split('.');
        Type type = typeof(Island).Assembly.GetTypes().FirstOrDefault(t => t.Name == names[0]);
        Component component = (Component)UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no " + names[0] + " in the scene");
        MethodInfo method = type.GetMethod(names[1]) ?? throw new ArgumentException("no public method " + parts[0]);
        ParameterInfo[] parameters = method.GetParameters();
        // parts has at most two entries, so only methods with zero or one parameter can be called.
        if (parameters.Length != parts.Length - 1) throw new ArgumentException(parts[0] + " takes " + parameters.Length + " argument(s)");
        if (parameters.Length == 0) return () => method.Invoke(component, null);
        // The number is converted when the action runs: 3.7 given to an int parameter becomes 4,
        // and a failed conversion becomes that frame's exception line.
        if (float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            return () => method.Invoke(component, new[] { Convert.ChangeType(number, parameters[0].ParameterType) });
        PropertyInfo property = type.GetProperty(parts[1]);
        FieldInfo field = type.GetField(parts[1]);
        // Otherwise the word must name a public property or field of that component that holds a
        // Texture, and its value is read when the action runs; if neither exists, the null type
        // fails this test.
        if (!typeof(Texture).IsAssignableFrom(property?.PropertyType ?? field?.FieldType)) throw new ArgumentException("no texture " + parts[1] + " on " + names[0]);
        return () => method.Invoke(component, new[] { property != null ? property.GetValue(component) : field.GetValue(component) });
    }
}
