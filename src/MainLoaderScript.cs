using UnityEngine;
using UnityEngine.SceneManagement;

public class MainLoaderScript : MonoBehaviour
{
    public AudioSource click;
    public float volume;
    public float sensitivity;
    public bool horrorMode;
    public bool vfx;
    // The current slot's progress, one state per level of LevelLoaderScript.levels.
    public LevelState[] levelStates;

    int slot;

    void Start()
    {
        ZPlayerPrefs.Initialize("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER");
        volume = ZPlayerPrefs.GetFloat("Volume", 1);
        sensitivity = ZPlayerPrefs.GetFloat("Sensitivity", 1);
        horrorMode = ZPlayerPrefs.GetInt("HorrorMode", 0) == 1;
        vfx = ZPlayerPrefs.GetInt("VFX", 1) == 1;
    }

    public void NewGame(int slot)
    {
        this.slot = slot;
        levelStates = new LevelState[GetComponent<LevelLoaderScript>().levels.Length];
        levelStates[0] = LevelState.Open;
        // Any mark but 1 counts as a used slot for SaveSlotScript.
        ZPlayerPrefs.SetInt("SaveSlot" + slot, 0);
        SaveProgress();
        SceneManager.LoadScene("LevelLoader");
    }

    public void LoadGame(int slot)
    {
        this.slot = slot;
        levelStates = new LevelState[GetComponent<LevelLoaderScript>().levels.Length];
        for (int i = 0; i < levelStates.Length; i++)
        {
            // A level with no saved state reads as 0, Locked.
            levelStates[i] = (LevelState)ZPlayerPrefs.GetInt(LevelKey(slot, i));
        }
        SceneManager.LoadScene("LevelLoader");
    }

    public void EraseData(int slot)
    {
        ZPlayerPrefs.DeleteKey("SaveSlot" + slot);
        for (int i = 0; i < GetComponent<LevelLoaderScript>().levels.Length; i++)
        {
            ZPlayerPrefs.DeleteKey(LevelKey(slot, i));
        }
        ZPlayerPrefs.Save();
    }

    public void FinishedLevel(int level, bool allCoins)
    {
        if (allCoins)
        {
            if (level == 9 && levelStates[level] != LevelState.Starred)
            {
                GetComponent<AchievementScript>().AchievementGet(AchievementType.WinStarLevel10);
            }
            levelStates[level] = LevelState.Starred;
        }
        else if (levelStates[level] != LevelState.Starred)
        {
            levelStates[level] = LevelState.Finished;
        }
        if (level + 1 < levelStates.Length && levelStates[level + 1] == LevelState.Locked)
        {
            levelStates[level + 1] = LevelState.Open;
        }
        // Only some level numbers have an achievement.
        AchievementType achievement;
        if (System.Enum.TryParse("WinLevel" + (level + 1), out achievement))
        {
            GetComponent<AchievementScript>().AchievementGet(achievement);
        }
        SaveProgress();
    }

    public void NewSettings(float sens, float vol, bool horror, bool vfx)
    {
        sensitivity = sens;
        volume = vol;
        horrorMode = horror;
        this.vfx = vfx;
        ZPlayerPrefs.SetFloat("Sensitivity", sens);
        ZPlayerPrefs.SetFloat("Volume", vol);
        ZPlayerPrefs.SetInt("HorrorMode", horror ? 1 : 0);
        ZPlayerPrefs.SetInt("VFX", vfx ? 1 : 0);
        ZPlayerPrefs.Save();
    }

    public void FuckingCheater()
    {
        for (int i = 0; i < levelStates.Length; i++)
        {
            if (levelStates[i] == LevelState.Locked)
            {
                levelStates[i] = LevelState.Open;
            }
        }
        SaveProgress();
    }

    public void OpenScene(string sceneName)
    {
        click.Play();
        SceneManager.LoadScene(sceneName);
    }

    void SaveProgress()
    {
        for (int i = 0; i < levelStates.Length; i++)
        {
            ZPlayerPrefs.SetInt(LevelKey(slot, i), (int)levelStates[i]);
        }
        ZPlayerPrefs.Save();
    }

    string LevelKey(int slot, int level)
    {
        return "Slot" + slot + "Level" + level;
    }
}
