using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        // The layer table and every scene builder; layer 14, the player's, is used by number.
        public static void Register()
        {
            Engine.SetLayerName(8, "Map");
            Engine.SetLayerName(9, "Combination");
            Engine.SetLayerName(10, "crateLayer");
            MenuScenes.Register();
            GameScene.Register();
        }

        public static void Main()
        {
            Register();
            SceneManager.LoadScene("Menu");
            Engine.Frame();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Commands.Execute(line);
            }
        }
    }
}
