/*
 * Moves between scenes by closing a loading gate, locking input, waiting briefly, loading the
 * target scene asynchronously, then opening the gate and unlocking input. Each public load method
 * first resets or records the state kept between scenes: the last campaign level, the player types
 * and the car snapshots for replaying a skirmish. The scene name is stored in ToLoadSceneName
 * before the coroutine reads it, and Start loads its initial value.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Snapshot of one car's owner, current and previous board position, and type, built by
/// SaveCarsConfiguration.
/// </summary>
public class CarInfo
{
    public int ownerID;

    public BoardPosition position;
    public BoardPosition lastPosition;
    
    public Car.CarType type;
}

// Singleton is initialized from the first scene
// All other scenes asumes that manager is initialized
// Used for transition between scenes
// Keeps state for skirmish
public class MCSceneLoadingManager : Singleton<MCSceneLoadingManager>
{
    public static string LoadingScreenSceneName = "LoadingScreen";

    // Menu, CampaignMap, Garage, Map_01, Map_02, Map_03, Map_04, Map_05
    public string ToLoadSceneName = "Menu";     // default first scene to be loaded

    public bool SkirmishLoaded = false;
    // Player index types from the last skirmish
    public int Player0Type = -1;
    public int Player1Type = -1;

    public bool UseLastCarsConfiguration = false;
    /// <summary>
    /// Refilled from scratch by each SaveCarsConfiguration call and emptied by LoadLevel.
    /// </summary>
    public List<CarInfo> lastSkirmishCars = new List<CarInfo>();

    public int LastPlayedLevel = -1;
    public bool LastPlayedLevelIsSet = false;

    public LoadingGate gate;
    public LoadingProgressBar progressBar;
    public GearWheelAnim loadingWheel1;
    public GearWheelAnim loadingWheel2;
    
    void Start()
    {
        // Raises the priority of the asynchronous scene loads before loading the initial scene.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        Load(ToLoadSceneName, false);
    }

    /// <summary>
    /// Moves the current campaign level into LastPlayedLevel and clears it to -1; it does nothing
    /// when no GameManager exists or no level is set.
    /// </summary>
    void ResetLastPlayedLevel()
    {
        if(GameManager.Instance != null && GameManager.Instance.CurrentLevel != -1)
        {
            LastPlayedLevel = GameManager.Instance.CurrentLevel;
            LastPlayedLevelIsSet = true;
            GameManager.Instance.CurrentLevel = -1;
        }
    }

    public void LoadCampaignMap()
    {
        UseLastCarsConfiguration = false;
        ResetLastPlayedLevel();
        Load("CampaignMap", false);
    }

    public void LoadGarage()
    {
        UseLastCarsConfiguration = false;
        ResetLastPlayedLevel();
        Load("Garage", false);
    }

    /// <summary>
    /// Clears all skirmish state; the scene name comes from CampaignLevelNames[levelIndex], so the
    /// index must be in range.
    /// </summary>
    public void LoadLevel(int levelIndex)
    {
        SkirmishLoaded = false;
        Player0Type = -1;
        Player1Type = -1;
        lastSkirmishCars.Clear();
        UseLastCarsConfiguration = false;
        string sceneName = string.Empty;

        if (GameManager.CheckInstance(true))
        {
            GameManager.Instance.CurrentLevel = levelIndex;
            sceneName = GameManager.Instance.CampaignLevelNames[levelIndex];
        }

        Load(sceneName, true);
    }

    void Load(string sceneName, bool showProgressBar)
    {
        showProgressBar = false;

        // Written before the coroutine starts, because WaitAndLoadScene reads it only after its
        // wait.
        ToLoadSceneName = sceneName;
        gate.Close(false);
        
        // A small wait is for loading gate to be closed for sure before starting to load a new scene
        StartCoroutine(WaitAndLoadScene(0.65f, showProgressBar));
    }
    
    public void LoadSkirmish(string sceneName)
    {
        Load(sceneName, true);
    }

    /// <summary>
    /// Reloads whichever scene is active, keeping or dropping the saved car setup as asked.
    /// </summary>
    public void ReloadSkirmish(bool useLastCars)
    {
        UseLastCarsConfiguration = useLastCars;
        LoadSkirmish(SceneManager.GetActiveScene().name);        
    }

    public void LoadMainMenu()
    {
        UseLastCarsConfiguration = false;
        Load("Menu", false);
    }

    /// <summary>
    /// Input stays locked from before the wait until the load completes, and the logged time
    /// includes the wait.
    /// </summary>
    IEnumerator WaitAndLoadScene(float waitDuration, bool showProgressBar)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        if (MCInput.CheckInstance(true))
        {
            MCInput.instance.LockControls();
        }

        yield return new WaitForSeconds(waitDuration);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(ToLoadSceneName);

        while(asyncLoad.isDone == false)
        {
            yield return new WaitForEndOfFrame();
        }
        gate.Open(false);

        if (MCInput.CheckInstance(true))
        {
            MCInput.instance.UnlockControls();
        }

        sw.Stop();

        UnityEngine.Debug.Log(string.Format("Scene: {0} loaded in: {1}", ToLoadSceneName, sw.Elapsed));
        yield return null;
    }

    /// <summary>
    /// Replaces earlier snapshots with one entry for each car on the board.
    /// </summary>
    public void SaveCarsConfiguration(Game game)
    {
        lastSkirmishCars.Clear();
        foreach (Car c in game.board.Cars)
        {
            CarInfo ci = new CarInfo();
            
            ci.ownerID = c.ownerID;
            ci.position = c.boardPosition;
            ci.lastPosition = c.lastBoardPosition;
            ci.type = c.carType;
            lastSkirmishCars.Add(ci);
        }
    }
}
