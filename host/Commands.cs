// The typed input that host/ takes in Unity's place, and the view it prints after each command:
// a line "NAME: TEXT" for each Text and TextMesh shown and "NAME: VALUE" for each Slider shown.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>wait S | press NAME | release NAME | click NAME | key K | mouse X Y down|hold|up | send NAME METHOD.
    /// All but wait run one frame. A command that fails says why on standard error.</summary>
    public static string Run(string command)
    {
        string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "wait":
                    Engine.Step(float.Parse(w[1], CultureInfo.InvariantCulture));
                    return View();
                case "press":
                    foreach (var h in Find(w[1]).GetComponents<IPointerDownHandler>()) h.OnPointerDown(null);
                    break;
                case "release":
                    foreach (var h in Find(w[1]).GetComponents<IPointerUpHandler>()) h.OnPointerUp(null);
                    break;
                case "click":
                    GameObject button = Find(w[1]);
                    foreach (var h in button.GetComponents<IPointerDownHandler>()) h.OnPointerDown(null);
                    foreach (var h in button.GetComponents<IPointerUpHandler>()) h.OnPointerUp(null);
                    foreach (var h in button.GetComponents<IPointerClickHandler>()) h.OnPointerClick(null);
                    break;
                case "key":
                    Input.KeyDown(Enum.Parse<KeyCode>(w[1], true));
                    break;
                case "mouse":
                    Input.Mouse(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), w[3]);
                    break;
                case "send":
                    Find(w[1]).SendMessage(w[2]);
                    break;
                default:
                    throw new ArgumentException("unknown command: " + command);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return "";
        }
        Engine.Step();
        return View();
    }

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);

    public static string View()
    {
        var view = new StringBuilder();
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string shown = c switch
            {
                Text t => t.text,
                TextMesh m => m.text,
                Slider s => s.value.ToString("0.00", CultureInfo.InvariantCulture),
                _ => null
            };
            if (!string.IsNullOrEmpty(shown) && Visible(c.transform)) view.Append(c.gameObject.name).Append(": ").Append(shown).Append('\n');
        }
        return view.ToString();
    }

    static bool Visible(Transform t)
    {
        Vector3 s = t.lossyScale;
        if (s.x == 0 || s.y == 0 || s.z == 0) return false;
        for (; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha == 0) return false;
        return true;
    }
}
