/*
 * Scene-wide hub for a match. It holds inspector references to prefabs, particles, audio clips,
 * HUD parts and in-game menus, and publishes itself through a static instance. Awake configures
 * the EventSystem for the chosen input type, reads whether the HUD is enabled, registers the
 * instance, builds the isometric matrices and finds the Game. Start then finds the Board, and
 * Update forwards each frame to Game.UpdateEvents. HUD calls are skipped when the HUD is off, and
 * the pause request is routed to the human player's input device.
 */
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// These attributes turn off IL2CPP's null, array bounds and divide-by-zero checks for this class.
/// ExecuteInEditMode makes Awake, Start and Update run in the editor as well.
/// </summary>
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[Il2CppSetOption(Option.DivideByZeroChecks, false)]
[ExecuteInEditMode] 
public class MadCarnageBase : MonoBehaviour
{
    [RangeAttribute(0.005f, 0.5f)]
    public float FieldOfFireBorderWidth = 0.02f;
    /// <summary>
    /// Overwritten in Awake from whether the HUD's parent object is active, so the inspector value
    /// is not used at runtime.
    /// </summary>
    public bool HudIsActive = true;

    public GameObject arrowPrefab;
    public GameObject speedArrowPrefab;

    public Material[] materials;
    public Color WayPointsArrowColor;
    public Sprite ObstacleCircleSprite;
    public Color FieldOfFireColor;
    public Sprite[] ObsRepBlockMoveAndShot;
    public Sprite[] ObsRepBlockMove; 
    public GameObject ObstacleReplacementPrefab;
    public Material GhostMaterial;

    public GameObject GunFireParticles;
    public GameObject BulletsParticles;
    public GameObject ImpactsParticles;
    public GameObject CarExplosionParticles;
    public GameObject ObstacleDestroyParticles;
    public GameObject CarDirtDustParticles;
    public GameObject CarDirtStonesParticles;

    public CarFighterViewSetParticlesPos figherParticlePos;
    public CarHeavyViewSetParticlesPos heavyParticlePos;

    public CarFighterViewSetParticlesPos bossParticlePos;
    public CarHeavyViewSetParticlesPos rocketParticlePos;

    public SimpleCameraController cameraController;
    public GameHud hudGame;
    public HudComics hudComics;
    public TutorialHUD hudTutorial;
    public HPBar hpBarPrefab;
    public GameHUDSwitch gameHudSwitch;

    // zrodla audio

    public AudioClip AudioSourceEngineFighter;
    public AudioClip AudioSourceEngineHeavy;
    public AudioClip AudioSourceEngineBerserk;

    public AudioClip AudioSourceShotsFighter;
    public AudioClip AudioSourceShotsHeavy;
    public AudioClip AudioSourceShotsBoss;

    public AudioClip AudioSourceRam;
    public AudioClip AudioSourceExplosion;

    public AudioClip AudioSourceCursorOverField;
    public AudioClip AudioSourceCarGhostOverField;
    public AudioClip AudioSourceUnitChanged;

    public AudioClip AudioSourceRocketLaunched;
    public AudioClip AudioSourceRocketEngine;

    public AudioClip AudioSourceExplosionCar;
    public AudioClip AudioSourceExplosionRocket;

    public AudioClip AudioSourceKlikJ;
    public AudioClip AudioSourceKlikB;

    public TireTrails TireTrailsPrefab2;

    private Game game;
    private Board board;

    /////////////////////////// MENU INGAME STUFF
    [SerializeField] private EventSystem m_eventSystem;
    [SerializeField] private GamePauseMenu m_gamePauseMenu;
    [SerializeField] private GameRestartMenu m_gameRestartMenu;
    [SerializeField] private GameResultMessageBoxJEBANARASA m_gameResultBox_ASDF;
    [SerializeField] private ExitConfirmation m_exitConfirmation;
    [SerializeField] private ControlsPanel m_controlsPanel;
    [HideInInspector]
    public PhaseZeroUI phaseZeroUI;

    ///////////////////////////////////////////////////////

    public static MadCarnageBase Instance
    {
        get { return instance; }
    }

    public static MadCarnageBase GetInstance()
    {
        return instance;
    }

    public static TutorialHUD TutorialHUD
    {
        get { return instance.hudTutorial; }
    }

    public void UpdateHUD()
    {
        if (HudIsActive)
            hudGame.UpdateAll();
    }

    public void UpdateHUDAfterPhaseZero(Game game)
    {
        if (HudIsActive)
            hudGame.UpdateAllAfterPhaseZero(game);
    }

    public void UpdateUnitHUD()
    {
        if (HudIsActive)
            hudGame.unitHUD.UpdateAll();
    }

    public void OnCurrentCarChanged(Car newCurrentCar)
    {
        if (HudIsActive)
            hudGame.OnCurrentCarChanged(newCurrentCar);
    }

    public static Game Game
    {
        get
        {
            return instance.game;
        }
    }

    public Game GetGame()
    {
        return game;
    }

    public Board GetBoard()
    {
        return board;
    }

    public void LoadMenu()
    {
        SceneManager.LoadScene("CampaignMap");
    }

    private void Awake()
    {
        Utils.InitPlatformVisibilitySwitchers();
        // Runs first so the StandaloneInputModule is on or off according to MCInput before the HUD
        // and menus are touched.
        MCInput.OnOffEventSystem(m_eventSystem);

        hudTutorial.gameObject.SetActive(false);

        // Reads the parent's own active flag. When it is off, hudGame is also deactivated, and
        // every UpdateHUD-style call below becomes a no-op.
        HudIsActive = hudGame.transform.parent.gameObject.activeSelf;
        if (!HudIsActive)
        {
            hudGame.gameObject.SetActive(false);
        }

        instance = this;
        CreateIsoMatrix();
        // true includes inactive children, so the panel is found even when hidden.
        phaseZeroUI = GetComponentInChildren<PhaseZeroUI>(true);
        if (!game)
        {
            game = FindObjectOfType<Game>();
            if (!game)
                Debug.LogError("MadCarnageBase.Awake => nie ma Game...");
        }
        GamePauseMenu.Init();
        var buttonSounds = GetComponent<ButtonSounds>();
        if (buttonSounds) {
            buttonSounds.eventSystem = m_eventSystem;
        }
    }

    public bool IsPaused
    {
        get { return m_gamePauseMenu.IsPaused; }
    }

    public EventSystem EventSystem
    {
        get { return m_eventSystem;  }
    }

    public GamePauseMenu GamePauseMenu
    {
        get { return m_gamePauseMenu; }
    }

    public GameRestartMenu GameRestartMenu
    {
        get { return m_gameRestartMenu; }
    }

    public GameResultMessageBoxJEBANARASA GameResultMessageBox
    {
        get { return m_gameResultBox_ASDF; }
    }

    public ExitConfirmation ExitConfirmation
    {
        get { return m_exitConfirmation; }
    }

    public ControlsPanel ControlsPanel
    {
        get { return m_controlsPanel; }
    }

    /// <summary>
    /// The Board lookup is in Start, which runs after every Awake in the loaded scene. It tries the
    /// Board singleton first, then Utils.FindBoard, and logs an error only when both fail.
    /// </summary>
    private void Start()
    {
        if (board == null)
        {
            board = Board.GetInstance();
            if (board == null)
            {
                board = Utils.FindBoard();
                if (board == null)
                {
                    Debug.LogError("MadCarnageBase.Awake => nie ma Board...");
                }
            }
        }
    }

    void Update()
    {
        if (game)
            game.UpdateEvents();
    }

    public void OnResetButtonClicked()
    {
    }

    /// <summary>
    /// Only a human active player can open the pause menu. The request carries that player's HidID
    /// so the menu is driven by their device.
    /// </summary>
    public void OnGamePausePressed()
    {
        if (game.ActivePlayer == null)
            return;
        if (game.ActivePlayer.IsAI)
            return;

        GamePauseRequest(game.ActivePlayer.HidID);
    }

    public void GamePauseRequest(int playerHidIndex)
    {
        hudGame.OnUserPressedPause();

        // Goes through board, so it depends on Start having found the Board.
        var gamePauseMenu = board.GetMCBase().GamePauseMenu;

        if (gamePauseMenu)
            gamePauseMenu.OpenPauseMenu(playerHidIndex);
    }

    [HideInInspector]
    public float halfGridCellSize = 0.5f;
    [HideInInspector]
    public Matrix4x4 isoMat = Matrix4x4.identity;
    public Matrix4x4 isoMat2 = Matrix4x4.identity;
    public Matrix4x4 isoMat3 = Matrix4x4.identity;
    public Vector3 IsoXAxis = Vector3.zero;
    public float IsoAlpha;
    public float IsoTanAlpha;
    static MadCarnageBase instance = null;

    /// <summary>
    /// IsoAlpha 35.264 degrees is the angle whose tangent is 1/sqrt(2), so IsoTanAlpha comes out
    /// near 0.7071. Each matrix is built only while it still equals identity, so a non-identity
    /// value already stored in the field is kept. isoMat3 is not set here.
    /// </summary>
    private void CreateIsoMatrix()
    {
        IsoAlpha = 35.264f;
        IsoTanAlpha = Mathf.Tan((Mathf.PI / 180.0f) * IsoAlpha);
        if (isoMat == Matrix4x4.identity)
        {
            // 54.736 is the complement, 90 - 35.264. Tilting by it and turning by -45 degrees
            // about z gives the standard isometric view. The 0.70711 scale (1/sqrt(2)) shrinks a
            // grid diagonal back to unit length.
            float alpha = 54.736f;
            Vector3 pos = Vector3.zero;
            Quaternion rotation = Quaternion.Euler(alpha, 0.0f, -45.0f);
            Vector3 scl = new Vector3(0.70711f, 0.70711f, 0.70711f);
            isoMat.SetTRS(pos, rotation, scl);
        }

        if (isoMat2 == Matrix4x4.identity)
        {
            // isoMat2 applies the same tilt without the -45 degree turn about z or the scaling.
            float alpha = 54.736f;
            Vector3 pos = Vector3.zero;
            Quaternion rotation = Quaternion.Euler(alpha, 0.0f, 0.0f);
            Vector3 scl = Vector3.one;
            isoMat2.SetTRS(pos, rotation, scl);
        }
        // The world-space direction of the grid's x unit vector after the isometric transform; it
        // is recomputed on every call even when isoMat was kept.
        IsoXAxis = isoMat.MultiplyPoint(new Vector3(1.0f, 0.0f, 0.0f));
    }
}
