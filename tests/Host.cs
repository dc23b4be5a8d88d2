using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>Drives the host's scenes in this process, as commands typed into the start would.</summary>
public static class Host
{
    /// <summary>A launch on the current prefs file: the menu is built and its first frame has run.</summary>
    public static void Launch()
    {
        Fresh.Relaunch();
        Program.Start();
    }

    /// <summary>Runs the commands and returns what they print, the game's own prints included.</summary>
    public static string Run(params string[] commands)
    {
        StringBuilder output = new StringBuilder();
        TextWriter console = Console.Out;
        StringWriter prints = new StringWriter();
        Console.SetOut(prints);
        try
        {
            foreach (string command in commands)
            {
                output.Append(Program.Command(command));
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        if (Engine.errors.Count > 0)
        {
            throw new Exception("the game threw", Engine.errors[0]);
        }
        return prints.ToString() + output;
    }

    /// <summary>A launch that has a name and a sharing answer, so no popup stands in the way.</summary>
    public static void LaunchNamed(string name = "Alice")
    {
        PlayerPrefs.SetString("localName", name);
        PlayerPrefs.SetInt("shareScoresConsent", 1);
        PlayerPrefs.Save();
        Launch();
    }

    /// <summary>The active object of that name in the scene, searched in hierarchy order.</summary>
    public static GameObject Find(string name)
    {
        foreach (GameObject root in Engine.Roots())
        {
            GameObject found = Find(root, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    static GameObject Find(GameObject go, string name)
    {
        if (!go.activeSelf)
        {
            return null;
        }
        if (go.name == name)
        {
            return go;
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject found = Find(go.transform.GetChild(i).gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
