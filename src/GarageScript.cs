/*
 * Runs a garage screen where the player picks one of three car columns and a row panel, then
 * spends or refunds upgrade points on the selected car. Controller input through MCInput, or the
 * arrow keys when no controller is found, only changes ColumnIndex or RowIndex. On the next frame
 * UpdateColumns and UpdateRows compare these with LastColumnIndex and LastRowIndex and run the
 * matching Select method, which UI buttons also call directly. All car, upgrade and stat values
 * live in the shared GarageData singleton, and the script copies them into Text elements. Leaving
 * saves through GameManager and loads the campaign map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GarageScript : MonoBehaviour {

    /// <summary>
    /// Selected car column, 0 to 2. It indexes CUpgr, CStat, LongDescriptionContent, BigCarPics and
    /// ActualCarStatsAfterUpgrades, so it must stay inside all of them.
    /// </summary>
    public int ColumnIndex = 0;
    /// <summary>
    /// Column as of the last handled selection. A difference from ColumnIndex is what makes
    /// UpdateColumns run a Select method.
    /// </summary>
    int LastColumnIndex = 0;
    public Image ColumnMarker;
    public Button[] ColumnButtons;
    /// <summary>
    /// Handle to the running marker slide, kept so a newer selection can stop it before starting
    /// its own.
    /// </summary>
    private Coroutine SmoothColumnMarkerMoveCoroutine;

    /// <summary>
    /// Two alternative icons: element 0 is shown while points remain, element 1 when none are left.
    /// </summary>
    public Image[] UpgradePointsIcon;
    public Text UpgradePointsText;

    public Image RowMarker;
    /// <summary>
    /// Starts at 1 because Start selects row 1 silently.
    /// </summary>
    public int RowIndex = 1;
    int LastRowIndex = 1;
    Coroutine SmoothRowMarkerMoveCoroutine;
    public Button[] RowButtons;

    public Image[] BigCarPics;

    /// <summary>
    /// One panel per row. Only the panel at RowIndex is active.
    /// </summary>
    public Image[] ContentParents; //upgrades and stats panel
    public Image CenteredContentParent0; //long description panel

    public Text ColumnTitle;

    public Text[] StatsText;

    private bool lockControls = false;

    /// <summary>
    /// One entry per car column, read with ColumnIndex.
    /// </summary>
    private string[] LongDescriptionContent = new string[] { "Mass-produced terror of the roads. The engine was usually replaced with a 301 Zwiezda V8. Fixed guns, from which the type name comes from, were usually Ma Deuce Brownings or 0.308 miniguns.", "Thousands of Berserk vehicles were built during the Damned Century. The engine was usually replaced with a 350 Chevrolet V8. The giant spiked wedge in front of the vehicle serves both as a ram and a shield.", "Nobody knows who designed this monstrosity. Mocked at first, the Heavy car type quickly earned quite a reputation as a frontline brute." };

    public Sprite UpgradeBorderInactive;
    public Sprite UpgradeBorderActive;

    public Text LongDescription;

    private GarageData GarData;

    public Image UpgradesContent;
    public Image StatsContent;

    Button AddUpgrPointsBtn;
    Button RemoveUpgrPointsBtn;

    /// <summary>
    /// Four slots filled by PrepareUpgradeIcons, one per upgrade, so NumberOfUpgrades may not
    /// exceed four.
    /// </summary>
    Image[] UpgradeIconsUI = new Image[4];

    public Sprite[] UpgradeIcons;

    public AudioClip AudioClipAddUpgrPoint;
    public AudioClip AudioClipRemoveUpgrPoint;

    // Use this for initialization
    void Awake()
    {
        // Fetched in Awake so it is ready when Start binds the UI to it.
        GarData = Singleton<GarageData>.Instance;
    }

    void Start()
    {
        // Locked columns lose their buttons here. SelectColumn1 and SelectColumn2 repeat the
        // progress check for other callers.
        if (Singleton<GameManager>.Instance.PlayerProgress < GarageData.MinLeveltoUnlockBerserks)
        {
            ColumnButtons[1].gameObject.SetActive(false);
        }
        if (Singleton<GameManager>.Instance.PlayerProgress < GarageData.MinLevelToUnlockHeavies)
        {
            ColumnButtons[2].gameObject.SetActive(false);
        }

        MCMusicManager.PlayIfIsntPlaying(MCMusicManager.MusicID.MainMenu);

        LongDescription.text = LongDescriptionContent[0];

        // Found by child name. If a child is renamed, Find returns null and GetComponent then
        // throws.
        AddUpgrPointsBtn = UpgradesContent.transform.Find("AddPointsBtn").GetComponent<Button>();
        RemoveUpgrPointsBtn = UpgradesContent.transform.Find("RemovePointsBtn").GetComponent<Button>();

        PrepareUpgradeIcons();

        // Every car's entries are bound to the same Text objects, because the lookups use the same
        // panels whatever carIndex is. The panels therefore show whichever car was written last.
        for (int carIndex = 0; carIndex < GarData.NumberOfCars; carIndex++)
        {
            for (int i = 0; i < GarData.NumberOfUpgrades; i++)
            {
                // Child names count from 1 ("Upgrade1"...), while i counts from 0.
                GarData.CUpgr[carIndex, i].NameUI = UpgradesContent.transform.Find("Upgrade" + (i + 1).ToString()).transform.Find("UpgradeName").GetComponent<Text>();
                GarData.CUpgr[carIndex, i].DescUI = UpgradesContent.transform.Find("Upgrade" + (i + 1).ToString()).transform.Find("LongDescription").GetComponent<Text>();
                GarData.CUpgr[carIndex, i].AllocatedPointsUI = UpgradesContent.transform.Find("Upgrade" + (i + 1).ToString()).transform.Find("UpgradeText").GetComponent<Text>();
            }
            for (int i = 0; i < GarData.NumberOfStats; i++)
            {
                GarData.CStat[carIndex, i].NameUI = StatsContent.transform.Find("Stat" + (i + 1).ToString()).transform.Find("StatName").GetComponent<Text>();
                GarData.CStat[carIndex, i].DescUI = StatsContent.transform.Find("Stat" + (i + 1).ToString()).transform.Find("LongDescription").GetComponent<Text>();
                GarData.CStat[carIndex, i].BaseValUI = StatsContent.transform.Find("Stat" + (i + 1).ToString()).transform.Find("BasicValue").GetComponent<Text>();
                GarData.CStat[carIndex, i].BonusValUI = StatsContent.transform.Find("Stat" + (i + 1).ToString()).transform.Find("BonusValue").GetComponent<Text>();
                GarData.CStat[carIndex, i].ActualValUI = StatsContent.transform.Find("Stat" + (i + 1).ToString()).transform.Find("NewValue").GetComponent<Text>();
            }
        }

        // First fill uses ColumnIndex as set in the inspector, 0 by default.
        for (int i = 0; i < GarData.NumberOfUpgrades; i++)
        {
            GarData.CUpgr[ColumnIndex, i].NameUI.text = GarData.CUpgr[ColumnIndex, i].Name;
            GarData.CUpgr[ColumnIndex, i].DescUI.text = GarData.CUpgr[ColumnIndex, i].Description;
            GarData.CUpgr[ColumnIndex, i].AllocatedPointsUI.text = GarData.CUpgr[ColumnIndex, i].AllocatedPoints.ToString();
        }
        for (int i = 0; i < GarData.NumberOfStats; i++)
        {
            GarData.CStat[ColumnIndex, i].NameUI.text = GarData.CStat[ColumnIndex, i].Name;
            GarData.CStat[ColumnIndex, i].DescUI.text = GarData.CStat[ColumnIndex, i].Description;
            GarData.CStat[ColumnIndex, i].BaseValUI.text = GarData.CStat[ColumnIndex, i].BaseValue.ToString();
            GarData.CStat[ColumnIndex, i].BonusValUI.text = GarData.CStat[ColumnIndex, i].BonusValue.ToString();
            // Shown value is base plus bonus, e.g. base 40 and bonus 5 give "45".
            GarData.CStat[ColumnIndex, i].ActualValUI.text = (GarData.CStat[ColumnIndex, i].BaseValue+GarData.CStat[ColumnIndex, i].BonusValue).ToString();
        }

        FillBasicStatsUI();

        // Silent, so no click plays on load. This also lays out the row panels, upgrade buttons
        // and stats for the first time.
        SelectRow1(true);

        UpdateUpgradeIcons();
    }

	// Update is called once per frame
	void Update () 
    {
        // BackToMap sets this and never clears it, so input stays dead while the map loads.
        if (lockControls)
        {
            return;
        }

        if(MCInput.IsLocked)
        {
            return;
        }

        MCInput.CheckInstance();

        MCPlayerHID HID = MCInput.GetHID(0);
        if(HID != null)
        {
            // Leaving returns at once, so no upgrade or navigation input is handled in the same
            // frame as the load request.
            if(HID.ButtonDownDown())
            {
                BackToMap();
                return;
            }
        }

        // Refreshed every frame, so point or upgrade changes made elsewhere also show.
        UpdateUpgradeIcons();
        UpdateUpgradePoints();

        // Index changes made by input further down are applied here on the following frame.
        UpdateColumns();
        UpdateRows();

        if(HID != null)
        {
            if(HID.ButtonRightDown())
            {
                AddUpgrPoint();
            }
            if(HID.ButtonLeftDown())
            {
                RemoveUpgrPoint();
            }

            // Latch for controller navigation. The first direction press moves one step and sets
            // axisOn. Later presses are ignored until the axes return to zero, so holding a stick
            // moves only once.
            if(axisOn==false)
            {
                if(HID.ButtonRDown())
                {
                    UpdateIndexesOnKeyEvent(KeyCode.RightArrow);
                    axisOn = true;
                }
                else if(HID.ButtonLDown())
                {
                    UpdateIndexesOnKeyEvent(KeyCode.LeftArrow);
                    axisOn = true;
                }
                else if(HID.AxisUp())
                {
                    UpdateIndexesOnKeyEvent(KeyCode.UpArrow);
                    axisOn = true;
                }
                else if(HID.AxisDown())
                {
                    UpdateIndexesOnKeyEvent(KeyCode.DownArrow);
                    axisOn = true;
                }
            }
            else
            {
                axisOn = Utils.IsntEqual(HID.Axes(),Vector2.zero);
            }
        }
        else
        {
            // Keyboard is read only when there is no controller at slot 0. GetKeyDown fires on the
            // press frame only, so no latch is needed.
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                UpdateIndexesOnKeyEvent(KeyCode.RightArrow);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                UpdateIndexesOnKeyEvent(KeyCode.LeftArrow);
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                UpdateIndexesOnKeyEvent(KeyCode.UpArrow);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                UpdateIndexesOnKeyEvent(KeyCode.DownArrow);
            }     
        }

        if(UpgradePointsText.text != GarData.UpgradePoints.ToString())
        {
            UpgradePointsText.text = GarData.UpgradePoints.ToString();
        }


    }
    /// <summary>
    /// Controller latch used by Update; true until the axes are released.
    /// </summary>
    bool axisOn = false;

    public void BackToMap()
    {
        if(MCInput.IsLocked)
        {
            return;
        }

        // Saves only when both singletons exist. The garage data is handed over before Save so the
        // current allocation is written.
        if(Singleton<GarageData>.CheckInstance() && Singleton<GameManager>.CheckInstance())
        {
            Singleton<GarageData>.Instance.PassDataToGameManager();
            Singleton<GameManager>.Instance.Save();
        }

        // Locked before the load request so Update ignores input from now on.
        lockControls = true;
        if(Singleton<MCSceneLoadingManager>.CheckInstance())
        {
            Singleton<MCSceneLoadingManager>.Instance.LoadCampaignMap();
        }
        if(MCMusicManager.Instance)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceAccept);
        }
    }

    public void SelectColumn0()
    {
        ColumnIndex = 0;
        SelectColumnCommonResults();

        if(MCMusicManager.Instance)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }
    public void SelectColumn1()
    {
        // On a locked column this returns and neither selects nor plays a click.
        if(Singleton<GameManager>.Instance.PlayerProgress < GarageData.MinLeveltoUnlockBerserks)
        {
            return;
        }
        ColumnIndex = 1;
        SelectColumnCommonResults();
        if(MCMusicManager.Instance)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }
    public void SelectColumn2()
    {
        if(Singleton<GameManager>.Instance.PlayerProgress < GarageData.MinLevelToUnlockHeavies)
        {
            return;
        }
        ColumnIndex = 2;
        SelectColumnCommonResults();
        if(MCMusicManager.Instance)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }
    public void DebugDisplayPos()
    {
        Debug.Log("btn global pos: " + ColumnButtons[1].transform.position.ToString("0.000") + ", local " + ColumnButtons[1].transform.localPosition.ToString("0.000") +
            ", marker global " + ColumnMarker.transform.position.ToString("0.000") + ", local " + ColumnMarker.transform.localPosition.ToString("0.000") +
            ", RT global " + ColumnMarker.rectTransform.position.ToString("0.000") + ", RT local " + ColumnMarker.rectTransform.localPosition.ToString("0.000"));
        Debug.Log("row marker local y: "+RowMarker.transform.localPosition.ToString("0.000"));
    }

    void UpdateUpgradePoints()
    {
        // Shows one of the two icons, depending on whether any points remain.
        if(GarData.UpgradePoints > 0)
        {
            UpgradePointsIcon[1].enabled = false;
            UpgradePointsIcon[0].enabled = true;
        }
        else
        {
            UpgradePointsIcon[1].enabled = true;
            UpgradePointsIcon[0].enabled = false;
        }
        UpgradePointsText.text = GarData.UpgradePoints.ToString();
    }

    void UpdateColumns()
    {
        if(ColumnIndex != LastColumnIndex)
        {
            switch(ColumnIndex)
            {
                case 0: SelectColumn0(); break;
                case 1: SelectColumn1(); break;
                case 2: SelectColumn2(); break;
                // An out-of-range index falls back to column 0.
                default: SelectColumn0(); break;
            }                
        }
        LastColumnIndex = ColumnIndex;
    }

    void UpdateColumnMarkerPosition()
    {
        // Stopping the old slide keeps two coroutines from writing the marker position in the same
        // frame.
        if(SmoothColumnMarkerMoveCoroutine != null)
            StopCoroutine(SmoothColumnMarkerMoveCoroutine);
        SmoothColumnMarkerMoveCoroutine = StartCoroutine(SmoothColumnMarkerMove());
    }

    IEnumerator SmoothColumnMarkerMove()
    {
        float TargetX = 0f;

        switch(ColumnIndex)
        {
            // Each column has its own fixed offset. The marker's target x is that offset plus the
            // button's local x.
            case 0: TargetX = 107.4f; break; //magic numbers, n'est-c'est pas?
            case 1: TargetX = 108.3f; break;
            case 2: TargetX = 115.3f; break;
            default: TargetX = 110.3f; break;
        }
        TargetX += ColumnButtons[ColumnIndex].transform.localPosition.x;
        float Duration = 0.3f;
        float StartX = ColumnMarker.rectTransform.localPosition.x;
        float CurrentX = 0f;
        float LerpT = 0f;
        for(float T=0f;T<Duration;T+=Time.deltaTime)
        {
            LerpT = T/Duration;
            CurrentX = Mathf.Lerp(StartX,TargetX,LerpT);
            ColumnMarker.rectTransform.localPosition = new Vector3(CurrentX,ColumnMarker.rectTransform.localPosition.y,ColumnMarker.rectTransform.localPosition.z);
            yield return null;
        }
        ColumnMarker.rectTransform.localPosition = new Vector3(TargetX,ColumnMarker.rectTransform.localPosition.y,ColumnMarker.rectTransform.localPosition.z);
    }

    void SelectColumnCommonResults()
    {
        // A click selects here directly, so UpdateColumns must not select it again.
        LastColumnIndex = ColumnIndex;
        // The marker slide starts first and only the car picture changes here. Title, button
        // colours, stats, description and upgrade buttons follow below.
        UpdateColumnMarkerPosition();
        UpdateContentOnColumnChange();

        switch(ColumnIndex)
        {
            // There is no default, so any other index leaves the title unchanged.
            case 0: ColumnTitle.text = "fighter"; break;
            case 1: ColumnTitle.text = "berserk"; break;
            case 2: ColumnTitle.text = "heavy"; break;
        }

        for(int i=0;i<ColumnButtons.Length;i++)
        {
            if(i==ColumnIndex)
            {
                // The selected column gets the bright text colour and a white car icon, the others
                // a dim colour and a grey icon. Passing true also finds Text on inactive children.
                ColumnButtons[i].GetComponentInChildren<Text>(true).color = new Color(0.914f,0.714f,0.537f,1.0f);
                ColumnButtons[i].transform.Find("CarIcon").GetComponent<Image>().color = Color.white;
            }
            else
            {
                ColumnButtons[i].GetComponentInChildren<Text>(true).color = new Color(0.663f,0.541f,0.431f,1.0f);
                ColumnButtons[i].transform.Find("CarIcon").GetComponent<Image>().color = new Color(0.4f,0.4f,0.4f,1.0f);
            }
        }  

        FillBasicStatsUI();

        LongDescription.text = LongDescriptionContent[ColumnIndex];

        // GarageData learns the new column before the add and remove buttons are re-evaluated.
        GarData.UpdateOnColumnChange(ColumnIndex);

        UpdateUpgradeButtons();
    }

    void SelectRowCommonResults()
    {
        LastRowIndex = RowIndex;
        UpdateRowMarkerPosition();
        UpdateContentOnRowChange();

        // Only RowButtons 0 and 1 are recoloured.
        for(int i=0;i<2;i++)
        {
            if(i==RowIndex)
            {
                RowButtons[i].GetComponentInChildren<Text>().color = new Color(0.914f,0.714f,0.537f,1.0f);
            }
            else
            {
                RowButtons[i].GetComponentInChildren<Text>().color = new Color(0.663f,0.541f,0.431f,1.0f);
            }
        }

        UpdateAllocatedPointsUI();
        UpdateUpgradeButtons();

        FillBasicStatsUI();
    }

    /// <summary>
    /// silent skips the click sound, as used from Start.
    /// </summary>
    public void SelectRow0(bool silent = false)
    {
        RowIndex = 0;
        SelectRowCommonResults();

        if(MCMusicManager.Instance && !silent)
        {   
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }
    public void SelectRow1(bool silent = false)
    {
        RowIndex = 1;
        SelectRowCommonResults();

        if(MCMusicManager.Instance && !silent)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }
    public void SelectRow2(bool silent = false)
    {
        RowIndex = 2;
        SelectRowCommonResults();

        if(MCMusicManager.Instance && !silent)
        {
            MCMusicManager.PlayOneShot(MCMusicManager.Instance.AudioSourceKlikJ);
        }
    }

    void UpdateRowMarkerPosition()
    {
        if(SmoothRowMarkerMoveCoroutine != null)
            StopCoroutine(SmoothRowMarkerMoveCoroutine);
        SmoothRowMarkerMoveCoroutine = StartCoroutine(SmoothRowMarkerMove());
    }

    IEnumerator SmoothRowMarkerMove()
    {
        float TargetY = 0f;

        float Duration = 0.15f;
        float StartY = RowMarker.rectTransform.localPosition.y;
        float CurrentY = 0f;
        float LerpT = 0f;

        // Target is the row button's y plus a fixed 2.6. The slide lasts 0.15 seconds, half as
        // long as the column slide.
        TargetY = RowButtons[RowIndex].transform.localPosition.y + 2.6f;
        for(float T=0f;T<Duration;T+=Time.deltaTime)
        {
            LerpT = T/Duration;
            CurrentY = Mathf.Lerp(StartY,TargetY,LerpT);
            RowMarker.rectTransform.localPosition = new Vector3(RowMarker.rectTransform.localPosition.x,CurrentY,RowMarker.rectTransform.localPosition.z);
            yield return null;
        }
        RowMarker.rectTransform.localPosition = new Vector3(RowMarker.rectTransform.localPosition.x,TargetY,RowMarker.rectTransform.localPosition.z);
    }

    void UpdateRows()
    {
        if(RowIndex != LastRowIndex)
        {
            switch(RowIndex)
            {
                case 0: SelectRow0(); break;
                case 1: SelectRow1(); break;
                case 2: SelectRow2(); break;
                default: SelectRow0(); break;
            }                
        }
        LastRowIndex = RowIndex;
    }

    void UpdateContentOnRowChange()
    {
        for(int i=0;i<ContentParents.Length;i++)
        {
            ContentParents[i].gameObject.SetActive(i==RowIndex);
        }

        // The centred long-description panel is shown only with row 0.
        CenteredContentParent0.gameObject.SetActive(RowIndex==0);
    }

    void UpdateContentOnColumnChange()
    {
        for(int i=0;i<BigCarPics.Length;i++)
        {
            BigCarPics[i].gameObject.SetActive(i==ColumnIndex);
        }
    }

    void UpdateIndexesOnKeyEvent(KeyCode CommandKey)
    {
        bool BerserksUnlocked = (Singleton<GameManager>.Instance.PlayerProgress >= GarageData.MinLeveltoUnlockBerserks);
        bool HeaviesUnlocked = (Singleton<GameManager>.Instance.PlayerProgress >= GarageData.MinLevelToUnlockHeavies);
        // Berserks gate both higher columns. For example, berserks unlocked and heavies locked
        // give 1, so Right from 1 wraps to 0. With berserks locked the result is 0 whatever the
        // heavies state.
        int MaxColumnIndex = BerserksUnlocked ? (HeaviesUnlocked ? 2 : 1) : 0;

        if(CommandKey == KeyCode.RightArrow)
        {
            if(ColumnIndex == MaxColumnIndex)
                ColumnIndex = 0;
            else
                ColumnIndex++;
        }
        if(CommandKey == KeyCode.LeftArrow)
        {
            if(ColumnIndex == 0)
                ColumnIndex = MaxColumnIndex;
            else
                ColumnIndex--;
        }
        // Up from 0 wraps to 1 and Down from 1 wraps to 0, so the keys cycle between rows 0 and 1.
        if(CommandKey == KeyCode.UpArrow)
        {
            if(RowIndex == 0)
                RowIndex = 1;
            else
                RowIndex--;
        }
        if(CommandKey == KeyCode.DownArrow)
        {
            if(RowIndex == 1)
                RowIndex = 0;
            else
                RowIndex++;
        }
    }

    void UpdateAllocatedPointsUI()
    {
        for(int i=0;i<GarData.NumberOfUpgrades;i++)
        {
            GarData.CUpgr[ColumnIndex, i].AllocatedPointsUI.text = GarData.CUpgr[ColumnIndex, i].AllocatedPoints.ToString();
        }
    }

    void UpdateUpgradeButtons()
    {
        int NextCost = GarData.GetNextUpgradeCost(ColumnIndex);
        // Add is enabled only for a positive cost the player can afford. A cost of zero or less
        // disables it.
        if(NextCost > 0 && GarData.UpgradePoints >= NextCost)
        {
            AddUpgrPointsBtn.interactable = true;
        }
        else
        {
            AddUpgrPointsBtn.interactable = false;
        }

        // Remove is enabled while this car has allocated points.
        if(GarData.TotalAllocatedUPgrPts[ColumnIndex] > 0)
        {
            RemoveUpgrPointsBtn.interactable = true;
        }
        else
        {
            RemoveUpgrPointsBtn.interactable = false;
        }
    }

    public void AddUpgrPoint()
    {
        if(MCInput.IsLocked)
        {
            return;
        }       
        
        int NextCost = GarData.GetNextUpgradeCost(ColumnIndex);
        // Repeats the button's condition, so controller input cannot add a point the disabled
        // button would refuse.
        if(NextCost > 0 && GarData.UpgradePoints >= NextCost)
        {
            GarData.AddUpgradePoint(ColumnIndex, NextCost);
            UpdateAllocatedPointsUI();
            // The cost is taken from the pool after GarageData records the point. For example, 5
            // points and a cost of 3 leave 2, and Add stays enabled only if the next cost is at
            // most 2.
            GarData.UpgradePoints -= NextCost;
            UpdateUpgradeButtons();
            FillBasicStatsUI();

            MCMusicManager.PlayOneShot(AudioClipAddUpgrPoint,0.5f);
        }
    }
    public void RemoveUpgrPoint()
    {
        if(MCInput.IsLocked)
        {
            return;
        }

        if(GarData.TotalAllocatedUPgrPts[ColumnIndex] > 0)
        {
            // Refunds the cost of the most recent point, as reported by GarageData, so add then
            // remove restores the pool.
            int LastCost = GarData.GetLastUpgradeCost(ColumnIndex);
            GarData.RemoveUpgradePoint(ColumnIndex, LastCost);
            UpdateAllocatedPointsUI();
            GarData.UpgradePoints += LastCost;
            UpdateUpgradeButtons();
            FillBasicStatsUI();

            MCMusicManager.PlayOneShot(AudioClipRemoveUpgrPoint,0.5f);
        }
    }

    private void PrepareUpgradeIcons()
    {
        for(int i = 0; i < GarData.NumberOfUpgrades; i++)
        {
            // Path is Upgrade{n}/Upgrade{n}Btn/BtnIcon, with n counted from 1.
            UpgradeIconsUI[i] = UpgradesContent.transform.Find("Upgrade" + (i + 1).ToString()).transform.Find("Upgrade" + (i + 1).ToString() + "Btn").transform.Find("BtnIcon").GetComponent<Image>();
        }
    }

    private void UpdateUpgradeIcons()
    {
        IntVect UpgradeState = new IntVect();
        for (int i = 0; i < GarData.NumberOfUpgrades; i++)
        {
            UpgradeState.x = ColumnIndex;
            UpgradeState.y = i;

            Sprite BorderSprite = UpgradeBorderInactive;
            // Active upgrades get z = 0 and the active border. Inactive ones get z = 1 and the
            // inactive border.
            if (GarData.ActiveUpgrades()[ColumnIndex, i])
            {
                UpgradeState.z = 0;
                BorderSprite = UpgradeBorderActive;
            }
            else
            {
                UpgradeState.z = 1;
            }

            // Picks the sprite from UpgradeIcons through Indexes3ToIndex, e.g. column 1, upgrade
            // 2, inactive gives 13.
            UpgradeIconsUI[i].sprite = UpgradeIcons[Indexes3ToIndex(UpgradeState)];
            UpgradeIconsUI[i].transform.parent.GetComponent<Image>().sprite = BorderSprite;
        }
    }

    private IntVect IndexTo3Indexes(int i)
    {
        IntVect index3 = new IntVect();
        index3.x = Mathf.FloorToInt(i / 8f);
        index3.y = Mathf.FloorToInt(i / 2f);
        index3.y = Mathf.FloorToInt(index3.y % 4f);
        index3.z = Mathf.FloorToInt(i % 2f);
        return index3;
    }

    /// <summary>
    /// UpgradeIcons holds 8 sprites per column: 2 states for each of 4 upgrades. Column 1, upgrade
    /// 2, z 1 gives 8 + 4 + 1 = 13.
    /// </summary>
    private int Indexes3ToIndex(IntVect indexes)
    {
        return 8 * indexes.x + 2 * indexes.y + indexes.z;
    }

    private struct IntVect
    {
        public int x,y,z;
    }

    private void FillBasicStatsUI()
    {
        // Bonuses are applied first, so ActualCarStatsAfterUpgrades reflects the current
        // allocation before it is read.
        GarData.ApplyUpgradeBonuses();
        StatsText[0].text = GarData.ActualCarStatsAfterUpgrades[ColumnIndex].HitPoints.intValue.ToString();
        StatsText[1].text = GarData.ActualCarStatsAfterUpgrades[ColumnIndex].FrontArmor.intValue.ToString();
        StatsText[2].text = GarData.ActualCarStatsAfterUpgrades[ColumnIndex].SideArmor.intValue.ToString();
        StatsText[3].text = GarData.ActualCarStatsAfterUpgrades[ColumnIndex].RearArmor.intValue.ToString();

        // Shows the stronger weapon. Damages 12 and 20 show "20", or "Ram, 20" for a car that can
        // ram.
        StatsText[4].text = Mathf.Max(GarData.ActualCarStatsAfterUpgrades[ColumnIndex].Weapon1Damage.intValue, GarData.ActualCarStatsAfterUpgrades[ColumnIndex].Weapon2Damage.intValue).ToString();
        if(GarData.ActualCarStatsAfterUpgrades[ColumnIndex].CanRam.boolValue) { StatsText[4].text = "Ram, " + StatsText[4].text; }

        StatsText[5].text = Mathf.Max(GarData.ActualCarStatsAfterUpgrades[ColumnIndex].Weapon1Range.floatValue, GarData.ActualCarStatsAfterUpgrades[ColumnIndex].Weapon2Range.floatValue).ToString();
        if(GarData.ActualCarStatsAfterUpgrades[ColumnIndex].CanRam.boolValue) { StatsText[5].text = "Ram, " + StatsText[5].text; }

        StatsText[6].text = GarData.ActualCarStatsAfterUpgrades[ColumnIndex].Speed.floatValue.ToString();
        // More than one adjacent field shows "Perfect", otherwise "Good".
        if(GarData.ActualCarStatsAfterUpgrades[ColumnIndex].AdjacentFields.intValue > 1)
            StatsText[7].text = "Perfect";
        else
            StatsText[7].text = "Good";
    }
}
