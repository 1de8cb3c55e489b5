using System;
using System.Collections.Generic;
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

        static readonly Dictionary<char, Color32> cells = new Dictionary<char, Color32>
        {
            { '.', Rgb(255, 255, 255) }, { '#', Rgb(0, 0, 0) }, { 'H', Rgb(255, 128, 0) }, { 'P', Rgb(0, 0, 255) },
            { 'S', Rgb(255, 0, 0) }, { '^', Rgb(128, 0, 0) }, { '|', Rgb(128, 128, 128) }, { '=', Rgb(0, 128, 0) },
            { 'E', Rgb(0, 255, 0) }, { 'T', Rgb(255, 255, 0) }, { 'Z', Rgb(255, 0, 255) }, { 'K', Rgb(0, 255, 255) },
            { 'G', Rgb(128, 0, 128) }, { 'd', Rgb(64, 64, 64) }, { 'D', Rgb(192, 192, 192) }, { 'n', Rgb(255, 128, 128) },
            { '~', Rgb(0, 0, 128) }, { '>', Rgb(0, 128, 128) }, { 'v', Rgb(128, 128, 0) }, { 'c', Rgb(128, 64, 0) },
            { 'x', Rgb(255, 0, 128) }, { '?', Rgb(255, 255, 128) }
        };

        static Color32 Rgb(byte r, byte g, byte b) { return new Color32(r, g, b, 255); }

        /// <summary>
        /// Starts a new game whose first level is made of these rows (top row first, one character a
        /// cell, as in the level textures) and waits until the level is built and its title has faded.
        /// </summary>
        protected MapBuilderScript Play(int coins, int healthKits, params string[] rows)
        {
            Run("click SaveSlot1");
            Texture2D texture = new Texture2D(rows[0].Length, rows.Length);
            for (int row = 0; row < rows.Length; row++)
                for (int x = 0; x < rows[row].Length; x++)
                    texture.SetPixel(x, rows.Length - 1 - row, cells[rows[row][x]]);
            Find<LevelLoaderScript>("Loader").levels[0] = new Level(texture, coins, healthKits);
            Run("click 1", "wait 5");
            return Find<MapBuilderScript>("Map");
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
