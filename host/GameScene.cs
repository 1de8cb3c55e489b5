/*
 * Builds the Game scene's objects for Engine and wires them to each other through their fields. A
 * Map object's MapBuilderScript receives the level prefabs, the colour table, rock and light
 * prefabs, materials, walls, lights and every HUD element. The minimap and the pause script are
 * both pointed back at the map and the HUD canvas. The pause panel is built last and left
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The Game scene (shared/HOST.md): "Map", "MinimapCamera", the game and map lights, the HUD canvas
    // and the Pause panel. LevelLoaderScript fills in the level when the scene has loaded.
    public static class GameScene
    {
        public static void Register()
        {
            Engine.RegisterScene("Game", Build);
        }

        static void Build()
        {
            // One bullet prefab is shared by the player and the shooter that Prefabs.Level builds.
            GameObject bullet = Prefabs.Bullet();
            MapBuilderScript map = new GameObject("Map").AddComponent<MapBuilderScript>();
            map.prefabs = Prefabs.Level(bullet);
            // There are twenty-two colours, as many as Prefabs.Level returns prefabs, kept in the
            // same order.
            map.colors = new Color[]
            {
                Rgb(255, 255, 255), Rgb(0, 0, 0), Rgb(255, 128, 0), Rgb(0, 0, 255), Rgb(255, 0, 0), Rgb(128, 0, 0),
                Rgb(128, 128, 128), Rgb(0, 128, 0), Rgb(0, 255, 0), Rgb(255, 255, 0), Rgb(255, 0, 255), Rgb(0, 255, 255),
                Rgb(128, 0, 128), Rgb(64, 64, 64), Rgb(192, 192, 192), Rgb(255, 128, 128), Rgb(0, 0, 128), Rgb(0, 128, 128),
                Rgb(128, 128, 0), Rgb(128, 64, 0), Rgb(255, 0, 128), Rgb(255, 255, 128)
            };
            map.coin = Prefabs.Pickup("Coin", PickupType.Coin, 0);
            map.health = Prefabs.Pickup("Health", PickupType.HP, 50);
            map.stone = Prefabs.Rock("Stone");
            map.crystal = Prefabs.Rock("Crystal");
            map.crystalLight = Prefabs.CrystalLight();
            map.stoneChance = 0.2f;
            map.respawnTime = 2;
            map.stoneMaterial = new Material((Shader)null);
            map.crystalMaterial = new Material((Shader)null);
            map.blockMaterial = new Material((Shader)null);
            map.rightWall = new GameObject("RightWall");
            map.topWall = new GameObject("TopWall");
            map.gameLight = new GameObject("GameLight").AddComponent<Light>();
            map.mapLight = new GameObject("MapLight").AddComponent<Light>();

            GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            Transform hud = canvasObject.transform;
            map.HPText = MenuScenes.Label("HP", hud, "HP: 100");
            map.coinsText = MenuScenes.Label("Coins", hud, "Coins: 0");
            map.messageText = MenuScenes.Label("Message", hud, "");
            // The message label starts inactive, so Commands.Screen does not list it until it is
            // activated.
            map.messageText.gameObject.SetActive(false);
            map.keyIcon = MenuScenes.Ui("KeyIcon", hud);
            map.keyIcon.AddComponent<Image>();
            GameObject marker = MenuScenes.Ui("ExitMarker", hud);
            map.ems = marker.AddComponent<ExitMarkerScript>();
            map.ems.myImage = marker.AddComponent<Image>();
            GameObject battery = MenuScenes.Ui("Battery", hud);
            ((RectTransform)battery.transform).rect = new Rect(0, 0, 20, 60);
            map.battery = battery.AddComponent<Image>();

            GameObject cross = MenuScenes.Ui("CrossHair", hud);
            map.cross = cross.AddComponent<CrossHairScript>();
            map.cross.top = Mark("Top", cross.transform);
            map.cross.bot = Mark("Bot", cross.transform);
            map.cross.left = Mark("Left", cross.transform);
            map.cross.right = Mark("Right", cross.transform);

            GameObject hitScreen = MenuScenes.Ui("HitScreen", hud);
            map.hurtImage = hitScreen.AddComponent<HitScreenScript>();
            // The colour is white with zero alpha, so the hit screen is invisible while the alpha
            // stays 0.
            map.hurtImage.image = Raw(hitScreen, new Color(1, 1, 1, 0));
            map.hurtImage.speedCoef = 2;

            GameObject fadeObject = MenuScenes.Ui("Fade", hud);
            map.fade = fadeObject.AddComponent<FadeScript>();
            // The fade's image and eternal-dark layers are black children of Fade, and its text is
            // a third child.
            map.fade.image = Raw(MenuScenes.Ui("Image", fadeObject.transform), Color.black);
            map.fade.eternalDark = Raw(MenuScenes.Ui("EternalDark", fadeObject.transform), Color.black);
            map.fade.text = MenuScenes.Label("Text", fadeObject.transform, "");
            map.fade.speedCoef = 0.5f;

            GameObject minimapCamera = new GameObject("MinimapCamera");
            minimapCamera.AddComponent<Camera>();
            map.minimap = minimapCamera.AddComponent<MinimapScript>();
            map.minimap.image = Raw(MenuScenes.Ui("Minimap", hud), Color.white);
            map.minimap.map = map;
            map.minimap.canvas = canvas;
            // The camera object gets four separate AudioSources: two ambient ones, then one each
            // for losing and winning.
            map.minimap.ambients = new[] { minimapCamera.AddComponent<AudioSource>(), minimapCamera.AddComponent<AudioSource>() };
            map.minimap.lose = minimapCamera.AddComponent<AudioSource>();
            map.minimap.win = minimapCamera.AddComponent<AudioSource>();

            // PauseScript sits on the HUD canvas and gets the panel, canvas, crosshair object and
            // map to act on.
            PauseScript pause = canvasObject.AddComponent<PauseScript>();
            pause.panel = MenuScenes.Ui("Pause", hud);
            pause.canvas = canvas;
            pause.crossHair = cross;
            pause.map = map;
            // Each button's object name and label may differ, as LevelChooser and Level chooser,
            // and Commands.Click accepts either.
            Button("Resume", pause.panel.transform, "Resume").onClick.AddListener(pause.Resume);
            Button("LevelChooser", pause.panel.transform, "Level chooser").onClick.AddListener(pause.ToLevelChooser);
            Button("Menu", pause.panel.transform, "Menu").onClick.AddListener(pause.BackToMenu);
            // The panel is deactivated after its buttons are parented, which hides them too, so
            // Click and Screen skip them until the panel is active.
            pause.panel.SetActive(false);
        }

        /// <summary>
        /// Color32 converts to Color by dividing each byte by 255, so 128 becomes about 0.502.
        /// </summary>
        static Color Rgb(byte r, byte g, byte b)
        {
            return new Color32(r, g, b, 255);
        }

        /// <summary>
        /// Unlike the marks in MenuScenes, these crosshair parts stay active.
        /// </summary>
        static GameObject Mark(string name, Transform parent)
        {
            GameObject mark = MenuScenes.Ui(name, parent);
            mark.AddComponent<Image>();
            return mark;
        }

        static RawImage Raw(GameObject go, Color color)
        {
            RawImage image = go.AddComponent<RawImage>();
            image.color = color;
            return image;
        }

        /// <summary>
        /// The label is a child Text, so Commands.Click can reach this button from its text through
        /// GetComponentInParent.
        /// </summary>
        static Button Button(string name, Transform parent, string label)
        {
            GameObject go = MenuScenes.Ui(name, parent);
            MenuScenes.Label("Label", go.transform, label);
            return go.AddComponent<Button>();
        }
    }
}
