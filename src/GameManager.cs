using UnityEngine;
using Zalronex.Core;
using System.Collections.Generic;
using System;

/// <summary>
/// With this class you can manage the game.
/// And as well it stores the level names need to load.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// For editor reference.
    /// </summary>
    public List<string> CampaignLevelNames;
    /// <summary>
    /// For editor reference.
    /// </summary>
    public List<Sprite> CampaignLevelImages;
    /// <summary>
    /// For validation after Awake() function call.
    /// </summary>
    public bool UnblockAll;
    /// <summary>
    /// The level player load from PlayerPrefs.
    /// </summary>
    [Range(1, 21)]
    public int PlayerProgress;
    /// <summary>
    /// For validation purpose after updating the progress.
    /// </summary>
    public int lastPlayerProgress = -1;
    /// <summary>
    /// Index of the level we clicked.
    /// </summary>
    public int CurrentLevel = -1;
    /// <summary>
    /// For validation purpose.
    /// </summary>
    public int lastSelectedLevel;
    /// <summary>
    /// For validation easyness purpose in the editor.
    /// </summary>
    public List<TempMenuButton> TempMapButtons;

    /// <summary>
    /// For easyness of validation.
    /// </summary>
    public int[] alup = null;

    public Sprite GetLevelImage(int levelIndex)
    {
        if (levelIndex >= CampaignLevelImages.Count)
        {
            return null;
        }

        return CampaignLevelImages[levelIndex];
    }
    
    /// <summary>
    /// Undef is the default value and is treated as an error when finishing a level.
    /// </summary>
    public enum CampaignLevelResult
    {
        Undef = 0,
        Draw,
        HumanWin,
        HumanLost
    }

    /// <summary>
    /// Checks which result happened.
    /// </summary>
    /// <param name="result">Campaign level result.</param>
    /// <returns>Returns 1 if the unlocked progress grants an upgrade point, otherwise 0.</returns>
    public int FinishCurrentLevel(CampaignLevelResult result)
    {
        int ret = 0;
        switch (result)
        {
            case CampaignLevelResult.Undef:
                ret = 0;
                Debug.LogError(
                    string.Format("FinishCurrentLevel res: {0} currentLevel: {1}", 
                        result, CurrentLevel ));
                break;
            case CampaignLevelResult.Draw:
                ret = 0;
                break;
            case CampaignLevelResult.HumanWin:
                // Unlock next level, if there is one
                if (CurrentLevel == PlayerProgress - 1 && PlayerProgress < 21)
                {
                    PlayerProgress++;
                    // clamp it
                    PlayerProgress = Mathf.Clamp(PlayerProgress, 1, 21);
                    
                    // The first three levels grant no upgrade point, matching
                    // GetNumberOfUpgradePoints, which counts progress above 3.
                    if (PlayerProgress > 3)
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = 0;
                    }
                }

                if (Singleton<GarageData>.CheckInstance(true))
                {
                    Singleton<GarageData>.Instance.UpdateUpgradePoints();
                }
                break;
            case CampaignLevelResult.HumanLost:
                ret = 0;
                break;
        }

        // Progress is written on every result, including draws, losses and Undef.
        Save();
        
        return ret;
    }

    /// <summary>
    /// Gets the number of upgrade points.
    /// </summary>
    public int GetNumberOfUpgradePoints()
    {
        int numberOfUpgradePoints = 0;

        if (PlayerProgress > 3)
        {
            // One point per level unlocked beyond the third: progress 7 gives 4 points.
            numberOfUpgradePoints = PlayerProgress - 3;
        }

        return numberOfUpgradePoints;
    }

    public int GetLevelIndex(string levelName)
    {
        return CampaignLevelNames.IndexOf(levelName);
    }
	
    void Start()
    {
        UpdateButtons();
    }

    void Update()
    {
        UpdateButtons();
    }

    /// <summary>
    /// Finds the temporary buttons.
    /// </summary>
    void FindTempButtons()
    {
        if (TempMapButtons.Count == 0 || TempMapButtons[0] == null)
        {
            // reload 
            TempMenuButton[] tmb = FindObjectsOfType<TempMenuButton>();
            TempMapButtons = new List<TempMenuButton>(tmb);
        }
    }

    /// <summary>
    /// Updates the buttons.
    /// </summary>
    private void UpdateButtons()
    {
        // search for temp buttons
        FindTempButtons();

        for (int i = 0; i < TempMapButtons.Count; i++)
        {
            TempMenuButton btn = TempMapButtons[i];
            // MapIndex is zero-based, so progress 1 enables only the button with index 0.
            bool enabled = btn.MapIndex < PlayerProgress;
            btn.SetEnabled(enabled);
        }
    }

    protected override void Awake()
    {
        lastPlayerProgress = -1;
        // State is loaded only by the first instance, before base.Awake registers it; a duplicate
        // keeps the values set in the editor.
        if (Singleton<GameManager>.instance == null)
        {
            Load();
        }

        base.Awake();

        UpdateButtons();
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Loads the state from PlayerPrefs.
    /// </summary>
    public void Load()
    {
        PlayerProgress = PortablePlayerPrefs.GetProgress();
        if (UnblockAll)
        {
            // UnblockAll overrides the saved progress with the maximum of the 1 to 21 range.
            PlayerProgress = 21;
        }
        lastSelectedLevel = PortablePlayerPrefs.GetDefaultLevel();
        alup = PortablePlayerPrefs.GetGarageCarsSettings();
    }

    /// <summary>
    /// Saves the state into PlayerPrefs.
    /// </summary>
    public void Save()
    {
        PortablePlayerPrefs.SaveProgress(PlayerProgress);
        PortablePlayerPrefs.SaveDefaultLevel(lastSelectedLevel);
        // Needs alup to hold at least three entries, as set by Load or ResetProgress.
        PortablePlayerPrefs.SaveGarage(alup[0],
                                    alup[1],
                                    alup[2],
                                    GetNumberOfUpgradePoints());
    }

    private void LoadByPlayerPrefs()
    {
    }

    /// <summary>
    /// Resets progress and garage values in memory only; nothing is written until Save is called.
    /// </summary>
    public void ResetProgress()
    {
        Debug.Log("OnResetProgress()");
        PlayerProgress = 1;

        alup = new int[3];
        for (int i = 0; i < alup.Length; ++i)
        {
            alup[i] = 0;
        }
        
        if (Singleton<GarageData>.CheckInstance(true))
        {
            Singleton<GarageData>.Instance.InitData(true);
        }
    }
}
