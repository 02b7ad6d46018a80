/*
 * Drives the main menu screen. On Awake it wires a shared EventSystem into the button-sound
 * components and sub-panels, then opens on the menu panel with the popup shown. Menu actions check
 * MCInput.IsLocked first and do nothing while input is locked. Panels are switched by deactivating
 * the whole set and activating one, while pad navigation runs every frame through MCInput using
 * the remembered current selection. Exit closes the loading gate and ends the process after a
 * delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic; 
using System.Diagnostics;

public class GameMenu : MonoBehaviour 
{
    #region Editor references
	
    public Text musicOnOffText = null;
    public Text sfxOnOffText = null;

    public GameObject menuPanel = null;
    public GameObject creditsPanel = null;
    public GameObject controlsPanel = null;
    public GameObject audioSettings = null;

    public SkirmishPanel skirmishPanel = null;
    public RulebookPanel rulebookPanel = null;
	
	public UnityEngine.EventSystems.EventSystem eventSystem = null;

    public Image backgroundBW = null;
    public Image backgroundColor = null;

    public MainMenuPopup mainMenuPopup = null;
    
    public ButtonSounds CreditsBackButton = null;
    #endregion

    #region Private fields
    /// <summary>
    /// For pad handling.
    /// </summary>
	[SerializeField]
    private Selectable m_firstSelectedItem;
    
    /// <summary>
    /// For pad handling.
    /// </summary>
	private Selectable currentSelectedItem;
    #endregion
	
    /// <summary>
    /// Scales 0–255 channel values to Unity's 0–1 range but passes alpha through unscaled, so
    /// callers give alpha as 0–1; for example (247, 190, 99, 1) gives about (0.969, 0.745, 0.388,
    /// 1).
    /// </summary>
    public static Color ConvertColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a);
    }

    void Awake()
    {
        MCInput.OnOffEventSystem( eventSystem );
        
        // Update the music and sfx button texts to the saved settings.
        if (Singleton<MCMusicManager>.CheckInstance(true))
        {
            Singleton<MCMusicManager>.Instance.UpdateToggleMusicButtonText(musicOnOffText);
            Singleton<MCMusicManager>.Instance.UpdateToggleSfxButtonText(sfxOnOffText);
        }

        MCMusicManager.PlayIfIsntPlaying(MCMusicManager.MusicID.MainMenu, false);
		 
		// FindObjectsOfTypeAll also returns inactive objects, so buttons on panels that start
		// hidden receive the event system too.
		ButtonSounds[] bs = Resources.FindObjectsOfTypeAll< ButtonSounds >();	
		foreach( ButtonSounds b in bs ) 
		{
			b.eventSystem = eventSystem;
		}
        
        skirmishPanel.SetEventSystem( eventSystem );
        rulebookPanel.SetEventSystem( eventSystem );

        CreditsBackButton.eventSystem = eventSystem;
    }

    /// <summary>
    /// Called when user pressed Singleplayer button from the main menu.
    /// </summary>
    public void SinglePlayer()
    {
        if( MCInput.IsLocked )
        {
            return;
        }

        // Hides the popup and saves the audio settings before the campaign map load starts; each
        // manager call is skipped when its singleton is absent.
        mainMenuPopup.Hide();

        if (Singleton<MCMusicManager>.CheckInstance(true))
        {
            Singleton<MCMusicManager>.Instance.Save();
        }

        if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
        {
            Singleton<MCSceneLoadingManager>.Instance.LoadCampaignMap();
        }
    }

    void Start()
    {
        // Resets to the menu panel and initial focus before the popup appears.
        BackToMenu();
        mainMenuPopup.Show();
    }

    /// <summary>
    /// Background transition animation.
    /// </summary>
    /// <param name="inOut">If set to <c>true</c> color.</param>
    /// <param name="image">Image.</param>
    /// <param name="duration">Duration in secs.</param>
    private IEnumerator BackgroundFadeInOut( bool inOut, Image image, float duration )
    {
        // inOut true fades from transparent to opaque and false does the reverse; with duration 2
        // and 0.5 s elapsed, fading in gives alpha 0.25. The last frame can stop short of the end,
        // so alpha is set to its final value after the loop, which also covers a zero duration
        // where the loop never runs.
        Color c = image.color;
        c.a = inOut ? 0f : 1f;
        image.color = c;

        float tm = 0f;
        while( tm < duration )
        {
            if( inOut ) { c.a = tm / duration; } 
            else { c.a = 1f - tm / duration; }
            image.color = c;

            tm += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        c.a = inOut ? 1f : 0f;
        image.color = c;

        yield return null;
    }

    /// <summary>
    /// Handle pads navigation.
    /// </summary>
    void Update()
    {
        // currentSelectedItem is passed by reference so MCInput can keep the pad selection across
        // frames.
        MCInput.UINavigationProceed( eventSystem, ref currentSelectedItem );
    }

    /// <summary>
    /// Sets the focus.
    /// </summary>
	public bool SetFocus( Selectable on, bool invokeEventTrigger = true )
	{
		// Uses the same remembered selection as Update, so focus set here is where pad navigation
		// continues from.
		return MCInput.SetFocus( eventSystem, ref currentSelectedItem, on, invokeEventTrigger );
	}
	
    public void ResetFocus()
    {
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Show credits.
    /// </summary>
    public void Credits()
    {
        if( MCInput.IsLocked )
        {
            return;
        }

        ShowPanel(creditsPanel);
    }

    /// <summary>
    /// Show controls.
    /// </summary>
    public void Controls()
    {
        if( MCInput.IsLocked )
        {
            return;
        }

        ShowPanel(controlsPanel);
    }

    /// <summary>
    /// Exit the game.
    /// </summary>
    public void Exit()
    {
        if( MCInput.IsLocked )
        {
            return;
        }

        // Without a loading manager nothing happens; otherwise the gate closes and the process is
        // killed after 1.25 seconds.
        MCSceneLoadingManager msl = Singleton<MCSceneLoadingManager>.Instance;
        if( msl )
        {
            msl.gate.Close( false );
            StartCoroutine( WaitAndQuit( 1.25f ) );
        }
    }

    private IEnumerator WaitAndQuit(float duration)
    {
        yield return new WaitForSeconds(duration);
        Process.GetCurrentProcess().Kill();
        yield return null;
    }

    /// <summary>
    /// Hides all six known panels first, so only the requested one of them ends active, since its
    /// activation comes last.
    /// </summary>
    public void ShowPanel(GameObject panelObject)
    {
        menuPanel.SetActive(false);
        creditsPanel.SetActive(false);
        controlsPanel.SetActive(false);
        skirmishPanel.gameObject.SetActive(false);
        rulebookPanel.gameObject.SetActive(false);
        audioSettings.gameObject.SetActive(false);

        panelObject.SetActive(true);
    }

    /// <summary>
    /// Unlike ShowPanel, this leaves audioSettings active alongside the menu panel; focus is
    /// cleared and, only when pads are enabled, moved to the first selectable without firing its
    /// event trigger.
    /// </summary>
    public void BackToMenu()
    {
        creditsPanel.SetActive(false);
        controlsPanel.SetActive(false);
        skirmishPanel.gameObject.SetActive(false);
        rulebookPanel.gameObject.SetActive(false);
        menuPanel.SetActive(true);
        audioSettings.gameObject.SetActive(true);

        ResetFocus();
        if( MCInput.PadsEnabled() )
        {
            SetFocus( m_firstSelectedItem, false );
        }
    }

    /// <summary>
    /// Toggle volume music, @PlayerPrefs.
    /// </summary>
    public void ChangeMusicSetting()
    {	
		if( MCInput.IsLocked )
		{
			return; 
		}
		
        MCMusicManager.ToggleMusic(musicOnOffText);
    }

    /// <summary>
    /// Toggle sfx volume sound, @PlayerPrefs.
    /// </summary>
    public void ChangeGameSoundSetting()
    {
        if( MCInput.IsLocked )
        {
            return;
        }

        MCMusicManager.ToggleSfx( sfxOnOffText );
    }

    #region Visuals
    /// <summary>
    /// Hover colours: a warm highlight on enter and grey on exit, both fully opaque.
    /// </summary>
    public void ChangeMusicTextColorOnEnter()
    {
        musicOnOffText.color = ConvertColor(247, 190, 99, 1);
    }

    public void ChangeMusicTextColorOnExit()
    {
        musicOnOffText.color = ConvertColor(109, 109, 109, 1);
    }

    public void ChangeGameSoundTextColorOnEnter()
    {
        sfxOnOffText.color = ConvertColor(247, 190, 99, 1);
    }

    public void ChangeGameSoundTextColorOnExit()
    {
        sfxOnOffText.color = ConvertColor(109, 109, 109, 1);
    }
    #endregion
}
