using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as host/ does, on an empty save folder, and runs host commands.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        readonly string saves = Directory.CreateTempSubdirectory().FullName;
        readonly TextWriter console = Console.Out;
        protected readonly StringWriter output = new StringWriter();

        protected HostTest()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saves);
            Console.SetOut(output);
            Restart();
        }

        /// <summary>
        /// A new start of the program on the same save folder.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            Steamworks.SteamUserStats.storedAchievements.Clear();
            SteamManager.Initialized = false;
            Program.Register();
            SceneManager.LoadScene("Menu");
            Engine.Frame();
        }

        protected string Run(params string[] commands)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string command in commands)
                Commands.Execute(command);
            return output.ToString().Substring(start);
        }

        protected static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Engine.Reset();
            Directory.Delete(saves, true);
        }
    }
}
