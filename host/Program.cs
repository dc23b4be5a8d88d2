/*
 * Runs the engine from a line-based text protocol. Main builds and shows the menu through Start,
 * then hands each line of standard input to Command and writes back its reply, until input ends or
 * Engine.quitRequested is set. Command finds the named active UI component by a depth-first search
 * from Engine.Roots and imitates the input on it. It then steps one frame so the game reacts
 * before the next line arrives. Show, Where and wait report state or step time themselves and skip
 * that extra frame. Failures come back as one line ending in a newline, while most successful
 * commands print nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It builds the scenes in code, loads "Menu", runs frames and
/// takes one command a line from standard input until its end or until the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        // quitRequested is tested before reading, so a quit command, or a game frame that sets it,
        // ends the loop without consuming another line.
        while (!Engine.quitRequested && (line = Console.In.ReadLine()) != null)
        {
            Console.Out.Write(Command(line));
            // Flushing each reply lets a program on the other end of a pipe read the answer before
            // it sends its next line.
            Console.Out.Flush();
        }
        // Unity writes PlayerPrefs when the application quits.
        PlayerPrefs.Save();
    }

    /// <summary>Registers the scene builders, loads the menu and runs its first frame.</summary>
    public static void Start()
    {
        Engine.RegisterScene("Menu", MenuScene.Build);
        Engine.RegisterScene("Game", GameScene.Build);
        Engine.LoadScene("Menu");
        // Stepping one frame right after the load lets the menu's Start and first Update run, so
        // the first command sees the menu as it looks after startup.
        Engine.Step();
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Command(string line)
    {
        // With a limit of three parts the last word keeps its inner spaces, so "type NameField Ann
        // Lee" puts "Ann Lee" into the field.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        string name = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                Button button = Find<Button>(name);
                if (button == null)
                {
                    return "no active button " + name + "\n";
                }
                // A click is replayed as enter, down, up and exit to the handlers on the button's
                // own object, so press and hover effects run even on a button that is not
                // interactable; onClick fires only between up and exit.
                PointerEventData data = new PointerEventData(EventSystem.current);
                // FindAll builds a separate list, so a handler that adds or removes components
                // does not disturb the loop.
                foreach (IPointerEnterHandler h in button.gameObject.components.FindAll(c => c is IPointerEnterHandler)) h.OnPointerEnter(data);
                foreach (IPointerDownHandler h in button.gameObject.components.FindAll(c => c is IPointerDownHandler)) h.OnPointerDown(data);
                foreach (IPointerUpHandler h in button.gameObject.components.FindAll(c => c is IPointerUpHandler)) h.OnPointerUp(data);
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                foreach (IPointerExitHandler h in button.gameObject.components.FindAll(c => c is IPointerExitHandler)) h.OnPointerExit(data);
                break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(name);
                if (field == null)
                {
                    return "no active input " + name + "\n";
                }
                // "type Name" with no text clears the field.
                field.text = words.Length > 2 ? words[2] : "";
                // onEndEdit is raised by hand with the new text, as if the user had just left the
                // field.
                field.onEndEdit.Invoke(field.text);
                break;
            case "select":
                TMP_Dropdown dropdown = Find<TMP_Dropdown>(name);
                if (dropdown == null || words.Length < 3 || !int.TryParse(words[2], out int item))
                {
                    return "no active dropdown " + name + " or no item\n";
                }
                dropdown.value = item;
                break;
            case "toggle":
                Toggle toggle = Find<Toggle>(name);
                if (toggle == null)
                {
                    return "no active toggle " + name + "\n";
                }
                toggle.isOn = !toggle.isOn;
                break;
            case "key":
                if (name == "space")
                {
                    Engine.PressKey(KeyCode.Space);
                }
                else if (name == "escape")
                {
                    Engine.PressKey(KeyCode.Escape);
                }
                else
                {
                    return "unknown key " + name + "\n";
                }
                break;
            case "touch":
                // The touch always begins at Vector2.zero, and its fingerId is the number of
                // touches already listed.
                Engine.BeginTouch(Vector2.zero);
                break;
            case "tap":
                // The line is split again with no part limit, and invariant-culture parsing makes
                // "tap 12.5 40" use a dot as the decimal sign in any locale.
                string[] xy = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (xy.Length < 3 || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    || !float.TryParse(xy[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                {
                    return "usage: tap X Y\n";
                }
                Engine.ReleaseMouse(new Vector2(x, y));
                break;
            case "wait":
                if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return "usage: wait SECONDS\n";
                }
                // Time is counted at 60 frames a second: "wait 0.5" steps 30 frames and "wait
                // 0.01" rounds to 1. A zero or negative time steps none, and a frame that requests
                // quit stops the wait early.
                for (int i = (int)Math.Round(seconds * 60); i > 0 && !Engine.quitRequested; i--)
                {
                    Engine.Step();
                }
                return "";
            case "show":
                return Show();
            case "where":
                return Where(name);
            case "quit":
            case "Quit":
                Engine.quitRequested = true;
                return "";
            default:
                return "unknown command " + words[0] + "\n";
        }
        // Every input command that gets this far steps exactly one frame, so the effects of the
        // input show in the next "show".
        Engine.Step();
        return "";
    }

    /// <summary>The first active object of that name, in hierarchy order, holding a T.</summary>
    static T Find<T>(string name) where T : Component
    {
        foreach (GameObject root in Engine.Roots())
        {
            T found = Find<T>(root, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The search is depth-first in child order, and an object that is not activeSelf hides its
    /// whole subtree. Because of that, anything found is also active in the hierarchy.
    /// </summary>
    static T Find<T>(GameObject go, string name) where T : Component
    {
        if (!go.activeSelf)
        {
            return null;
        }
        T own = go.GetComponent<T>();
        // A same-named object without a T does not end the search; its children are still
        // searched.
        if (go.name == name && own != null)
        {
            return own;
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            T found = Find<T>(go.transform.GetChild(i).gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>The active UI, one line an object, indented by depth.</summary>
    static string Show()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject root in Engine.Roots())
        {
            Show(root, 0, text);
        }
        return text.ToString();
    }

    /// <summary>
    /// Objects without a RectTransform are not printed, but their UI children are, at the same
    /// depth as the parent.
    /// </summary>
    static void Show(GameObject go, int depth, StringBuilder text)
    {
        if (!go.activeSelf)
        {
            return;
        }
        bool ui = go.transform is RectTransform;
        if (ui)
        {
            text.Append(' ', depth * 2).Append(go.name).Append(Describe(go)).Append('\n');
        }
        // Top to bottom as on screen: siblings by height, rows placed by their y among them.
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            children.Add(go.transform.GetChild(i));
        }
        // A higher y comes first: children at y 100, -50 and 0 print as 100, 0, -50. The sort is
        // stable, so equal heights keep child order.
        foreach (Transform child in children.OrderByDescending(c => c.localPosition.y))
        {
            Show(child.gameObject, ui ? depth + 1 : depth, text);
        }
    }

    /// <summary>
    /// Only the first kind found counts, in the order label, toggle, dropdown, input, button,
    /// image. A button's own label therefore describes itself only on its own child object.
    /// </summary>
    static string Describe(GameObject go)
    {
        TextMeshProUGUI label = go.GetComponent<TextMeshProUGUI>();
        Toggle toggle = go.GetComponent<Toggle>();
        TMP_Dropdown dropdown = go.GetComponent<TMP_Dropdown>();
        TMP_InputField field = go.GetComponent<TMP_InputField>();
        Button button = go.GetComponent<Button>();
        Image image = go.GetComponent<Image>();
        if (label != null)
        {
            // The test is an exact match, so bold combined with italic shows no mark.
            string style = label.fontStyle == FontStyles.Bold ? " (bold)" : "";
            return ": " + label.text + style;
        }
        if (toggle != null)
        {
            return toggle.isOn ? " [on]" : " [off]";
        }
        if (dropdown != null)
        {
            // A value past the end of the option list prints only the number.
            string option = dropdown.value < dropdown.options.Count ? " " + dropdown.options[dropdown.value] : "";
            return " = " + dropdown.value + option;
        }
        if (field != null)
        {
            return " <" + field.text + ">";
        }
        if (button != null)
        {
            return button.interactable ? " (button)" : " (button, not interactable)";
        }
        // A fully filled image shows no fill, and a quarter fill prints as "fill 0.25".
        if (image != null && image.fillAmount < 1f)
        {
            return " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        }
        return "";
    }

    static string Where(string name)
    {
        Transform found = Find<Transform>(name);
        if (found == null || !found.gameObject.activeInHierarchy)
        {
            return "no active object " + name + "\n";
        }
        GameObject go = found.gameObject;
        ParticleSystem particles = go.GetComponentInChildren<ParticleSystem>();
        AudioSource sound = go.GetComponent<AudioSource>();
        StringBuilder text = new StringBuilder(name + " at " + go.transform.position);
        if (particles != null)
        {
            text.Append(particles.isPlaying ? ", particles playing" : ", particles stopped");
        }
        if (sound != null)
        {
            text.Append(sound.isPlaying ? ", sound playing" : ", sound stopped").Append(", sounds played " + sound.played);
        }
        return text.Append('\n').ToString();
    }
}
