/*
 * Loads every level texture and level text once, and survives scene changes so it can hand the
 * chosen level to later scenes. On the LevelLoader scene it fills the level menu. On the Game
 * scene it passes the level data to the map and the minimap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoaderScript : MonoBehaviour
{
    public Level[] levels;
    public string[] texts;
    public int levelToLoad;
    public MainLoaderScript mls;
    public LevelTilePopulatorScript populator;
    public int lastLevel = -1;
    public Sprite[] sprites;

    public bool loadingGame;

    void Start()
    {
        Object[] textures = Resources.LoadAll("Level Textures", typeof(Texture2D));
        SceneManager.sceneLoaded += OnSceneLoaded;
        levels = new Level[textures.Length];
        foreach (Texture2D texture in textures)
        {
            // A texture name packs three numbers. Example: "3012005" gives level 3, 12 coins and 5
            // health kits. The array is sized by the texture count, so levels must be numbered 1
            // to N with no gaps, or the index falls outside the array.
            int code = int.Parse(texture.name);
            int levelNum = code / 1000000;
            int coins = (code / 1000) % 1000;
            int healthKits = code % 1000;
            levels[levelNum - 1] = new Level(texture, coins, healthKits);
        }
        texts = new string[levels.Length];
        Object[] textAssets = Resources.LoadAll("Text/eng", typeof(TextAsset));
        foreach (TextAsset asset in textAssets)
        {
            // Text asset names are 1-based level numbers, stored at index number - 1.
            texts[int.Parse(asset.name) - 1] = (asset as TextAsset).text;
        }
        foreach (string text in texts)
        {
            if (text == string.Empty)
            {
                // IndexOf returns the first match, so several empty texts all log the same index.
                Debug.Log(System.Array.IndexOf(texts, text));
            }
        }
        // Keeps this object alive across scenes, so the sceneLoaded handler and the loaded data
        // persist.
        DontDestroyOnLoad(gameObject);
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("OnSceneLoaded: " + scene.name);
        if(scene.name=="LevelLoader")
        {
            populator = GameObject.Find("Canvas").GetComponent<LevelTilePopulatorScript>();
            if(lastLevel == -1)
            {
                populator.PopulateContainer(this, 0, 0);
            }
            else
            {
                // The menu opens on the page that holds the last level, at 25 levels per page.
                // Example: lastLevel 30 opens page 1. With no level yet (-1) it opens page 0.
                populator.PopulateContainer(this, lastLevel / 25, 0);
            }
        }
        // levelToLoad must be set before the Game scene loads. It picks both the map's starting
        // level and the minimap source texture.
        if (scene.name == "Game")
        {
            MapBuilderScript map = GameObject.Find("Map").GetComponent<MapBuilderScript>();
            map.levels = this;
            map.currentLevel = levelToLoad;
            map.startingLevel = levels[levelToLoad];

            MinimapScript mm = GameObject.Find("MinimapCamera").GetComponent<MinimapScript>();
            mm.source = levels[levelToLoad].source;
        }
    }
}

/// <summary>
/// Holds the data for one level: its source texture and the numbers of coins and health kits to
/// generate.
/// </summary>
public class Level
{
    public Texture2D source;
    public int coinsToGenereate;
    public int hpToGenerate;

    public Level(Texture2D t, int c, int h)
    {
        source = t;
        coinsToGenereate = c;
        hpToGenerate = h;
    }
}
