/*
 * Runs the campaign level-select map: a marked level is moved by the controller's R and L buttons
 * or the arrow keys, its scene name is shown, and other inputs open the garage, story book, main
 * menu or the level itself. Start wires the shared EventSystem into the button sounds, hides
 * buttons that GameManager progress has not unlocked and schedules the default marker. Update then
 * holds back all input behind a startup delay, the campaign popup's focus and the playing story
 * book.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapScript : MonoBehaviour
{
    public StoryBook			storyBook;
	public Button[]				LevelButtons;
	public GameObject			GarageButton;
	public Button				StoryBookButton;
	public ButtonSounds			MenuButton;
    public ButtonSounds         GarageButtonSounds;
    public Text					LevelLabel;
    public CampaignMapPopup		m_CampaignMapPopup;
    public int                  minLevelsToUnlockGarage = 3;
	
	/// <summary>
	/// Seconds after load before Update reads input; this is longer than the 0.5-second delay of
	/// SetDefaultLevelMarker.
	/// </summary>
	private float levelSelectTimeout = 0.7f;
	private float levelSelectTimer;

	public EventSystem m_eventSystem;

	/// <summary>
	/// Index into LevelButtons of the marked level; -1 means not yet set, and UpdateLevelMarker
	/// ignores input until it is.
	/// </summary>
	int	MarkedLevel = -1;
	int	LastMarkedLevel = -1;

	void SetDefaultLevelMarker()
	{
		if (!Singleton<GameManager>.CheckInstance())
			return;
		
		// From progress 21 on, the marker returns to the last chosen level; below that it marks
		// the newest unlocked one, e.g. progress 5 marks index 4.
		if (Singleton<GameManager>.Instance.PlayerProgress >= 21)
			MarkedLevel = Singleton<GameManager>.Instance.lastSelectedLevel;
		else 
			MarkedLevel = Singleton<GameManager>.Instance.PlayerProgress - 1;
			
		UpdateLevelLabel();
	}

	void UpdateLevelMarker(KeyCode Key)
	{
		if (MarkedLevel < 0)
			return;

		if (Key == KeyCode.LeftArrow)
			if (MarkedLevel > 0)
				MarkedLevel--;
		
		// Right moves at most to the smaller of the last button index and PlayerProgress - 1, e.g.
		// 10 buttons and progress 4 stop at index 3.
		if (Key == KeyCode.RightArrow)
			if (MarkedLevel < LevelButtons.Length - 1)
			if (MarkedLevel < Singleton<GameManager>.Instance.PlayerProgress - 1)
				MarkedLevel++;
				
        Singleton<GameManager>.Instance.lastSelectedLevel = MarkedLevel;

        if (Singleton<MCMusicManager>.CheckInstance())
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1f);

        UpdateLevelLabel();
	}
	
    void UpdateLevelLabel()
    {
		// Every call after the first clears the EventSystem selection, since LastMarkedLevel is -1
		// only until the first marker is recorded.
		if (LastMarkedLevel >= 0)
			m_eventSystem.SetSelectedGameObject (null);

		LastMarkedLevel = MarkedLevel;
		
        if (Singleton<GameManager>.CheckInstance())
            LevelLabel.text = LevelButtons[MarkedLevel].GetComponent<TempMenuButton>().SceneName;
    }

    /// <summary>
    /// Shows any given name; Update restores the marked level's name once the campaign popup loses
    /// focus.
    /// </summary>
    public void UpdateLevelLabel(string scenename)
    {
        LevelLabel.text = scenename;
    }
   
    void Start()
	{
        if (GarageButtonSounds)
            GarageButtonSounds.eventSystem = m_eventSystem;
        if (StoryBookButton.GetComponent<ButtonSounds>())
            StoryBookButton.GetComponent<ButtonSounds>().eventSystem = m_eventSystem;
        if (MenuButton)
            MenuButton.eventSystem = m_eventSystem;
            
        m_CampaignMapPopup.gameObject.SetActive(true);

        if (Singleton<GameManager>.CheckInstance())
        {
            Singleton<GameManager>.Instance.Load();
            if (Singleton<GameManager>.Instance.PlayerProgress < minLevelsToUnlockGarage)
                GarageButton.gameObject.SetActive(false);
			if (Singleton<GameManager>.Instance.PlayerProgress <= 1)
				StoryBookButton.gameObject.SetActive(false);
        }


		MCInput.OnOffEventSystem (m_eventSystem);
        storyBook.Stop();
		LinkMapButtons ();

		// Invoked by name after half a second, so renaming SetDefaultLevelMarker breaks this call.
		Invoke ("SetDefaultLevelMarker", 0.5f);
	}
	
    
	bool mapButtonsLinked;
	/// <summary>
	/// GameManager's map button list may still be empty at Start, so Update retries this every
	/// frame until buttons are found, then links them only once.
	/// </summary>
	void LinkMapButtons()
	{
		if (mapButtonsLinked)
			return;
            
		List<TempMenuButton> mapbuttons = Singleton<GameManager>.Instance.TempMapButtons;

		if (mapbuttons != null && mapbuttons.Count > 0){
			foreach (TempMenuButton t in mapbuttons){
				t.SetMapScript(this);
			}
			mapButtonsLinked = true;
		}
		 
	}

    private bool lastPopupFocus = false;

    void Update()
	{
		LinkMapButtons ();
        
		if (levelSelectTimer < levelSelectTimeout)
		{
			levelSelectTimer += Time.deltaTime;
            return;
        }
            

        // While the popup has focus no input is read; on the first frame after it loses focus the
        // label is refreshed.
        if (m_CampaignMapPopup.m_InFocus)
        {
            lastPopupFocus = true;
            return;
        }
        else if (lastPopupFocus)
        {
            UpdateLevelLabel();
            lastPopupFocus = false;
        }

        if (storyBook.IsPlaying())
            return;
		
		Singleton<MCInput>.CheckInstance();
        MCPlayerHID hid = MCInput.GetHID(0);
        if (MCInput.IsLocked)
            return;

        // Left, Up, Down, Right and L+R each end the frame after acting, while R and L can both
        // move the marker in one frame; without a controller, keys are used.
        if (hid != null)
        {
            if (hid.ButtonLeftDown())
            {
                LoadGarage();
                return;
            }
                
            if (hid.ButtonUpDown())
            {
                OnStoryBook();
                return;
            }
            
            if (hid.ButtonDownDown())
            {
                LoadMenuScene();
                return;
            }
        
            if (hid.ButtonRDown())
            {
                UpdateLevelMarker(KeyCode.RightArrow);
            }
            if (hid.ButtonLDown())
            {
                UpdateLevelMarker(KeyCode.LeftArrow);
            }
			if (hid.ButtonRightDown ())
			{
				StartLoadMap (LevelButtons[MarkedLevel]);
                return;
            }

            if (hid.LplusRButton())
            {
                OnResetProgress();
                return;
            }
        }else
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                UpdateLevelMarker(KeyCode.RightArrow);
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                UpdateLevelMarker(KeyCode.LeftArrow);
            }
            if (Input.GetKeyDown(KeyCode.KeypadEnter))
                StartLoadMap (LevelButtons[MarkedLevel]);
        }
    }

    public void LoadGarage()
    {
        if (MCInput.IsLocked)
            return;

        if (MCInput.IsLocked)
            return;

        // Start hides the garage button below this progress, but the controller Left button still
        // reaches here, so the check is repeated.
        if (Singleton<GameManager>.Instance.PlayerProgress < minLevelsToUnlockGarage)
            return;

        m_eventSystem.enabled = false;

		if (Singleton<MCSceneLoadingManager>.CheckInstance())
			Singleton<MCSceneLoadingManager>.Instance.LoadGarage();

        if (Singleton<MCMusicManager>.Instance)
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceAccept, 1f);
	}

	public void OnStoryBook()
	{
		if (MCInput.IsLocked)
			return;

        if (MCInput.IsLocked)
            return;

		if (Singleton<GameManager>.CheckInstance() && Singleton<GameManager>.Instance.PlayerProgress > 1)
		{
			// The page count is progress minus one except at progress 21, where it is 21 rather
			// than 20; e.g. progress 5 gives 4.
			int pageCount = Singleton<GameManager>.Instance.PlayerProgress - 1;
			if(Singleton<GameManager>.Instance.PlayerProgress == 21)
				pageCount = 21;

            storyBook.Play(0, pageCount);

            if (Singleton<MCMusicManager>.Instance)
                MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceAccept, 1f);
        }
	}

    public void OnResetProgress()
    {
    }

	public void StartLoadMap(Button button)
	{
		TempMenuButton tmb = button.GetComponent<TempMenuButton>();
		
		tmb.LoadLVL();
		
	}

    public void LoadMenuScene()
    {
        if (MCInput.IsLocked)
            return;
            
		m_eventSystem.enabled = false;

		MCMusicManager.PlayIfIsntPlaying(MCMusicManager.MusicID.MainMenu, false);
        MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceAccept, 1f);

        if (Singleton<MCSceneLoadingManager>.CheckInstance())
            Singleton<MCSceneLoadingManager>.Instance.LoadMainMenu();
    }
}
