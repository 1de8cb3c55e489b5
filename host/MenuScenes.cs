/*
 * Registers and builds the four menu scenes. Each scene is a fresh Canvas of named controls whose
 * text sits on a Label child, with the scene's script attached. Buttons are wired either to that
 * script or to MainLoaderScript.OpenScene on the Loader object. Menu creates the Loader with its
 * loader, level loader and achievement scripts only when none is found, and the other builders
 * reach it by name at click time. Ui and Label are shared with GameScene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The builders of the Menu, LevelLoader, Settings and About scenes (shared/HOST.md).
    public static class MenuScenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Menu", Menu);
            Engine.RegisterScene("LevelLoader", LevelLoader);
            Engine.RegisterScene("Settings", Settings);
            Engine.RegisterScene("About", About);
        }

        static void Menu()
        {
            // The Loader is made once; LevelLoaderScript.Start keeps it across scenes.
            GameObject loader = GameObject.Find("Loader");
            // GameObject.Find sees only active objects, so an inactive Loader would not be found
            // and a second one would be made.
            if (loader == null)
            {
                loader = new GameObject("Loader");
                MainLoaderScript mainLoader = loader.AddComponent<MainLoaderScript>();
                mainLoader.click = loader.AddComponent<AudioSource>();
                // LevelLoaderScript gets the same MainLoaderScript that the save slots use.
                loader.AddComponent<LevelLoaderScript>().mls = mainLoader;
                loader.AddComponent<AchievementScript>();
            }
            MainLoaderScript mls = loader.GetComponent<MainLoaderScript>();
            Transform canvas = MakeCanvas();
            // Slots 1 to 3 each get a SaveSlotN button and an EraseN button, and both act on the
            // same SaveSlotScript.
            for (int number = 1; number <= 3; number++)
            {
                Button slotButton = Control<Button>("SaveSlot" + number, canvas, "");
                SaveSlotScript slot = slotButton.gameObject.AddComponent<SaveSlotScript>();
                slot.number = number;
                slot.mls = mls;
                // The slot's label is the empty Label child that Control made.
                slot.labelText = slotButton.GetComponentInChildren<Text>();
                slotButton.onClick.AddListener(slot.OnPress);
                Control<Button>("Erase" + number, canvas, "Erase").onClick.AddListener(slot.ErasePress);
            }
            // Loader() runs when the button is clicked, not while the scene is built.
            Control<Button>("About", canvas, "About").onClick.AddListener(() => Loader().OpenScene("About"));
        }

        static void LevelLoader()
        {
            Transform canvas = MakeCanvas();
            LevelTilePopulatorScript populator = canvas.gameObject.AddComponent<LevelTilePopulatorScript>();
            // Level tiles go under the Levels object, and a new tile prefab is made each time this
            // scene is built.
            populator.container = Ui("Levels", canvas).transform;
            populator.tilePrefab = Tile();
            Control<Button>("Settings", canvas, "Settings").onClick.AddListener(() => Loader().OpenScene("Settings"));
        }

        static LevelPanelScript Tile()
        {
            GameObject tile = new GameObject("Tile", typeof(RectTransform));
            LevelPanelScript panel = tile.AddComponent<LevelPanelScript>();
            panel.numberText = Label("Number", tile.transform, "");
            // Mark leaves Check, Star and Lock inactive.
            panel.Check = Mark("Check", tile.transform);
            panel.Star = Mark("Star", tile.transform);
            panel.Lock = Mark("Lock", tile.transform);
            // A method group of the prefab's own component: each clone calls its own Pressed.
            tile.AddComponent<Button>().onClick.AddListener(panel.Pressed);
            Engine.MakePrefab(tile);
            return panel;
        }

        static void Settings()
        {
            Transform canvas = MakeCanvas();
            SettingsScript settings = canvas.gameObject.AddComponent<SettingsScript>();
            // These names are the ones Commands.Set looks up: set Volume 0.5 moves this slider,
            // and set Horror on ticks the toggle.
            settings.vol = Control<Slider>("Volume", canvas, "Volume");
            settings.sens = Control<Slider>("Sensitivity", canvas, "Sensitivity");
            settings.horror = Control<Toggle>("Horror", canvas, "Horror mode");
            settings.vfx = Control<Toggle>("VFX", canvas, "VFX");
            Control<Button>("Back", canvas, "Back").onClick.AddListener(settings.BackButtonClicked);
        }

        static void About()
        {
            Transform canvas = MakeCanvas();
            AboutScript about = canvas.gameObject.AddComponent<AboutScript>();
            Control<Button>("Website", canvas, "Website").onClick.AddListener(() => about.GoToWebsite("https://example.com"));
            Control<Button>("Back", canvas, "Back").onClick.AddListener(about.BackButtonClicked);
            // The label is inactive at first, so Screen will not list it.
            about.nothing = Label("Nothing", canvas, "Nothing to see here").gameObject;
            about.nothing.SetActive(false);
        }

        static MainLoaderScript Loader()
        {
            // This needs an active object named Loader with a MainLoaderScript, which Menu
            // creates.
            return GameObject.Find("Loader").GetComponent<MainLoaderScript>();
        }

        static Transform MakeCanvas()
        {
            // Each scene gets its own root named Canvas, so Screen paths start with Canvas/.
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            return canvas.transform;
        }

        internal static GameObject Ui(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.parent = parent;
            return go;
        }

        internal static Text Label(string name, Transform parent, string text)
        {
            Text label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static GameObject Mark(string name, Transform parent)
        {
            GameObject mark = Ui(name, parent);
            mark.AddComponent<Image>();
            mark.SetActive(false);
            return mark;
        }

        // A Button, Slider or Toggle with a Text "Label" under it.
        static T Control<T>(string name, Transform parent, string label) where T : Component
        {
            GameObject go = Ui(name, parent);
            // The Label is added before the control's component, so GetComponentInChildren<Text>
            // on the control finds this child.
            Label("Label", go.transform, label);
            return go.AddComponent<T>();
        }
    }
}
