using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part that Unity plays: starts the scene, runs the frames, and feeds typed commands, one a line:
    ///   press HANDLER[@n]          click the n-th active button wired to HANDLER (OnExitClick, OnButtonClick@2, ...)
    ///   type FIELD[@n] TEXT        type TEXT into the n-th active input held by the script field FIELD, fire its change
    ///   choose FIELD[@n] OPTION    choose OPTION in the n-th active dropdown held by FIELD, fire its change
    ///   gui TEXT                   press the OnGUI button of TEXT (No, Yes)
    ///   wait [FRAMES]              let frames run for a while (the build runs on a thread)
    /// After each command it prints the screen.
    /// </summary>
    public static class Host
    {
        public static string Start(string dataPath)
        {
            if (dataPath != null) Application.dataPath = Directory.CreateDirectory(dataPath).FullName;
            Scene.Build();
            Frames(4, 0);
            return Screen();
        }

        public static string Do(string command)
        {
            var words = command.Trim().Split(' ', 3);
            var address = (words.Length > 1 ? words[1] : "").Split('@');
            var name = address[0];
            var n = address.Length > 1 ? int.Parse(address[1]) : 1;
            var value = words.Length > 2 ? words[2] : "";
            try
            {
                switch (words[0])
                {
                    case "press":
                        Find<Wire>(name, n, w => w.handler == name && !w.GetComponent<InputField>() && !w.GetComponent<Dropdown>()).Fire();
                        break;
                    case "type":
                        var input = Find<InputField>(name, n, i => i.gameObject.name == name);
                        input.text = value;
                        Fire(input);
                        break;
                    case "choose":
                        var dropdown = Find<Dropdown>(name, n, d => d.gameObject.name == name);
                        var index = dropdown.options.FindIndex(o => o.text == value);
                        if (index < 0) throw new InvalidOperationException("no option " + value + " in " + name);
                        dropdown.value = index;
                        Fire(dropdown);
                        break;
                    case "gui":
                        Engine.PressGuiButton(command.Trim().Substring(3).Trim());
                        break;
                    case "wait":
                        Frames(words.Length > 1 ? int.Parse(words[1]) : 25, 40);
                        break;
                    default:
                        throw new InvalidOperationException("unknown command: " + command);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine(e.Message);
            }
            Frames(4, 0);
            return Screen();
        }

        /// <summary>Each active panel's name, then in hierarchy order the text of every active Text, InputField, Dropdown and button, then what OnGUI drew.</summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            Show(GameObject.Find("Canvas").transform, "", screen);
            foreach (var drawn in Engine.Drawn) screen.AppendLine("gui: " + drawn);
            return screen.ToString();
        }

        private static void Show(Transform parent, string indent, StringBuilder screen)
        {
            foreach (Transform child in parent)
            {
                var gameObject = child.gameObject;
                if (!gameObject.activeSelf) continue;
                if (indent.Length == 0)
                    screen.AppendLine("== " + gameObject.name);
                else if (gameObject.GetComponent<Text>() is Text text)
                    screen.AppendLine(indent + text.text);
                else if (gameObject.GetComponent<InputField>() is InputField input)
                    screen.AppendLine(indent + gameObject.name + ": [" + input.text + "]");
                else if (gameObject.GetComponent<Dropdown>() is Dropdown dropdown)
                    screen.AppendLine(indent + gameObject.name + ": <" +
                                      (dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "") + ">");
                if (gameObject.GetComponent<Wire>() is Wire wire && !gameObject.GetComponent<InputField>() && !gameObject.GetComponent<Dropdown>())
                    screen.AppendLine(indent + "(" + wire.handler + ")");
                Show(child, indent + "  ", screen);
            }
        }

        private static void Frames(int count, int milliseconds)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.RunFrame();
                Thread.Sleep(milliseconds);
            }
        }

        private static T Find<T>(string name, int n, Func<T, bool> match) where T : Component
        {
            foreach (var gameObject in Engine.Hierarchy())
                if (gameObject.activeInHierarchy && gameObject.GetComponent<T>() is T component && match(component) && --n == 0)
                    return component;
            throw new InvalidOperationException("nothing active for " + name);
        }

        private static void Fire(Component input)
        {
            if (input.GetComponent<Wire>() is Wire wire) wire.Fire();
        }
    }
}
