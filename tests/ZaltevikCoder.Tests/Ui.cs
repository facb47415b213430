using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using ItemsScripts;
using UnityEngine;
using UnityEngine.UI;

namespace ZaltevikCoder.Tests
{
    /// <summary>Drives the example's scene as a user does: a fresh data folder, typed commands, the printed screen.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Every start uses a new temporary folder, so tests share no database.
        /// </summary>
        public static string Start() => Host.Start(Directory.CreateTempSubdirectory().FullName);

        /// <summary>
        /// Restart keeps the current data path, to show that what was saved survives a new start.
        /// </summary>
        public static string Restart() => Host.Start(Application.dataPath);

        public static string Do(params string[] commands)
        {
            string screen = null;
            // Only the screen after the last command is returned; with no commands it stays null.
            foreach (var command in commands) screen = Host.Do(command);
            return screen;
        }

        /// <summary>The module map: each link box as its levels in order, each level the texts of its module buttons.</summary>
        public static List<string> Map()
        {
            var boxes = new List<string>();
            foreach (var gameObject in Engine.Hierarchy())
            {
                // Inactive boxes are skipped, so those of a hidden panel don't count.
                if (!gameObject.activeInHierarchy || !gameObject.GetComponent<ModuleLinkBox>()) continue;
                var levels = new List<string>();
                foreach (Transform level in gameObject.transform)
                {
                    var names = new List<string>();
                    foreach (Transform button in level)
                        names.Add(button.GetComponent<ModuleButton>().nameText.GetComponent<Text>().text);
                    // Each level prints as its id, a colon, then its module names joined by
                    // commas.
                    levels.Add(level.GetComponent<ModuleLevelBox>().id + ":" + string.Join(",", names));
                }
                boxes.Add(string.Join(" ", levels));
            }
            return boxes;
        }

        /// <summary>How many handles this process still holds on the database file.</summary>
        public static int OpenDatabaseFiles() =>
            new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Count(f => f.LinkTarget?.EndsWith("quaviro-coder.db") == true);

        public static int Count(string name)
        {
            var count = 0;
            foreach (var gameObject in Engine.Hierarchy())
                if (gameObject.activeInHierarchy && gameObject.name == name) count++;
            return count;
        }
    }
}
