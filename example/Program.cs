// The example: a short console program that plays the host's part, which Unity plays for the game.
// It builds the scene, runs the player loop, turns typed commands into clicks and prints what the
// screen shows after each one. Story blocks and Debug lines print as they happen.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Engine.Run(0);
        Console.Write(Screen());
        for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
        {
            Console.WriteLine("> " + line);
            Execute(line);
            Console.Write(Screen());
        }
    }

    /// <summary>
    /// Runs one command: click NAME, wait SECONDS or layout NAME. What it cannot do it says, and
    /// play goes on; a click or a layout is followed by one frame in which no time passes.
    /// </summary>
    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        float seconds = 0;
        try
        {
            switch (words[0])
            {
                case "click":
                    Button button = Find(argument);
                    if (button == null || !button.interactable)
                    {
                        Console.WriteLine(button == null ? "No button " + argument : argument + " is disabled");
                    }
                    button?.Click();
                    break;
                case "wait":
                    seconds = float.Parse(argument, CultureInfo.InvariantCulture);
                    break;
                case "layout":
                    UnityEngine.Object.FindObjectsOfType<CityView>()[0].SetCityLayout(Enum.Parse<CityLayoutEnum>(argument));
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line + " (click NAME, wait SECONDS, layout NAME)");
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
        }
        Engine.Run(seconds);
    }

    /// <summary>
    /// The active button whose object is named so or that shows that text.
    /// </summary>
    public static Button Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Button>()
            .FirstOrDefault(button => button.name == name || button.GetComponentsInChildren<Text>().Any(text => text.text == name));
    }

    /// <summary>
    /// Every active object of the canvas, indented by its place, with its text, its colour where
    /// tinted, and whether a button is disabled.
    /// </summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        Show(UnityEngine.Object.FindObjectsOfType<GameBehaviour>()[0].transform, "", screen);
        return screen.ToString();
    }

    private static void Show(Transform item, string indent, StringBuilder screen)
    {
        if (!item.gameObject.activeSelf)
        {
            return;
        }
        screen.Append(indent + item.name);
        Text text = item.GetComponent<Text>();
        if (text != null)
        {
            screen.Append(" \"" + text.text + "\"");
        }
        Graphic graphic = item.GetComponent<Graphic>();
        if (graphic != null && !graphic.color.Equals(Color.white))
        {
            screen.Append(" " + ColourName(graphic.color));
        }
        Button button = item.GetComponent<Button>();
        if (button != null && !button.interactable)
        {
            screen.Append(" [disabled]");
        }
        screen.AppendLine();
        for (int i = 0; i < item.childCount; i++)
        {
            Show(item.GetChild(i), indent + "  ", screen);
        }
    }

    private static string ColourName(Color colour)
    {
        if (colour.Equals(Color.grey)) return "(grey)";
        if (colour.Equals(Color.green)) return "(green)";
        if (colour.Equals(Color.yellow)) return "(yellow)";
        return string.Format("(#{0:X2}{1:X2}{2:X2})", (int)Math.Round(colour.r * 255), (int)Math.Round(colour.g * 255), (int)Math.Round(colour.b * 255));
    }
}
