// The host's part: loads Scene1 and plays it from typed commands, in place of the Unity player.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Same order as "RYBG" in Show, so a pixel's index here picks its letter: blue, index 2,
    /// prints B.
    /// </summary>
    private static readonly Color[] colors = { Color.red, Color.yellow, Color.blue, Color.green };

    public static void Main()
    {
        // Makes float.Parse read "0.5" with a dot, and makes numbers print with one, whatever the
        // machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene1.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Console.Write(Command(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    // Runs one command: run N, click NAME, set NAME VALUE or show; returns what it prints.
    public static string Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "run":
                for (int frame = int.Parse(rest); frame > 0; frame--)
                {
                    Engine.Frame();
                }
                return "";
            case "click":
                Find<Button>(rest).onClick.Invoke();
                return "";
            case "set":
                // The value follows the last space, so slider names may hold spaces: "Red Speed
                // 0.5" cuts at 9 into "Red Speed" and "0.5".
                int cut = rest.LastIndexOf(' ');
                Find<Slider>(cut < 0 ? rest : rest.Substring(0, cut)).value = float.Parse(rest.Substring(cut + 1));
                return "";
            case "show":
                return Show();
        }
        throw new ArgumentException("unknown command '" + line + "'; try run N, click NAME, set NAME VALUE or show");
    }

    private static T Find<T>(string name)
    {
        GameObject obj = GameObject.Find(name);
        // A missing object and an object without a T both come out null here, and both end in the
        // same ArgumentException.
        T found = obj == null ? default : obj.GetComponent<T>();
        if (found == null)
        {
            throw new ArgumentException("no " + typeof(T).Name + " named '" + name + "'");
        }
        return found;
    }

    // Every Text in the scene, then the board as 32 lines of R, Y, B and G, top row first.
    private static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            screen.AppendLine(text.text);
        }
        Texture2D texture = GameObject.Find("Game Board").GetComponent<BoardController>().texture;
        Color[] pixels = texture == null ? new Color[0] : texture.GetPixels();
        // Pixels are stored bottom row first, so y counts down from the top row; with no texture y
        // starts at -1 and no row is printed.
        for (int y = texture == null ? -1 : texture.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < texture.width; x++)
            {
                // Row y starts at y * width: on a 32-wide board the top row, y = 31, reads pixels
                // 992 to 1023. A colour outside the four makes IndexOf give -1, and the lookup
                // then throws.
                screen.Append("RYBG"[Array.IndexOf(colors, pixels[y * texture.width + x])]);
            }
            screen.AppendLine();
        }
        return screen.ToString();
    }
}
