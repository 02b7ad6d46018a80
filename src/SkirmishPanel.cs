/*
 * Runs the skirmish setup screen. Each of the two player slots cycles through avatar types, a map
 * is picked from skirmishMapDatas, and Play hands these choices to the scene loader.
 * ShowButtonOnClick must run first, because it caches the player button texts and selects the
 * first map that the other methods rely on. UpdateButtons keeps at least one slot Human. Update
 * reads controller 0: left or right cycles the focused slot, the shoulder buttons browse maps, and
 * Down goes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkirmishPanel : MonoBehaviour
{
	[SerializeField]
	public GameMenu m_gameMenu;
	[SerializeField]
	private Selectable m_firstSelectedItem;
	/// <summary>
	/// Passes the event system to the ButtonSounds of each listed button, using the prevMapButton
	/// and nextMapButton fields. A null button is skipped, and a missing ButtonSounds logs an
	/// error.
	/// </summary>
	public void SetEventSystem(EventSystem eventSystem)
	{
		SetEventSystem(prevMapButton, eventSystem);
		SetEventSystem(nextMapButton, eventSystem);
		SetEventSystem(Player0Button, eventSystem);
		SetEventSystem(Player1Button, eventSystem);
		SetEventSystem(PlayButton, eventSystem);
		SetEventSystem(MenuButton, eventSystem);
	}

	private void SetEventSystem(Button button, EventSystem eventSystem)
	{
		if (button)
		{
			ButtonSounds buttonSound = button.GetComponent<ButtonSounds>();
			if (buttonSound)
			{
				buttonSound.eventSystem = eventSystem;
			}
			else
			{
				Debug.LogError("SetEventSystem: " + button.name);
			}
		}
	}

	public Button Player0Button;
	private Text Player0ButtonText;

	public Button Player1Button;
	private Text Player1ButtonText;
	
	public Button PlayButton;
	public Button PrevMapButton;
	public Button NextMapButton;
	public Image MapThumbnailImage;
	public Text MapNameText;
	public Button prevMapButton;
	public Button nextMapButton;
	public Button MenuButton;
	public List<SkirmishMapData> skirmishMapDatas;

	private SkirmishMapData currentMapData;

	[ShowOnly]
	public int Player0Type = 0;
	[ShowOnly]
	public int Player1Type = 1;

	public void ShowButtonOnClick()
	{
		Player0ButtonText = Player0Button.GetComponentInChildren<Text>();
		Player1ButtonText = Player1Button.GetComponentInChildren<Text>();

		gameObject.SetActive(true);
		// Every opening resets to the first map and to slot types 0 and 1.
		SetCurrentMapData(skirmishMapDatas[0]);
		Player0Type = 0;
		Player1Type = 1;
		UpdateButtons();

		m_gameMenu.ResetFocus();
		m_gameMenu.SetFocus(m_firstSelectedItem);
	}
	public void BackButtonOnClick()
	{
		m_gameMenu.BackToMenu();
	}

	public void Player0ButtonOnClick()
	{
		// Steps through AvatarEnum values below Max and wraps to 0; UpdateButtons may then
		// override the pair.
		Player0Type = (Player0Type + 1) % (int)MCPlayerHID.AvatarEnum.Max;
		UpdateButtons();
	}
	public void Player1ButtonOnClick()
	{
		Player1Type = (Player1Type + 1) % (int)MCPlayerHID.AvatarEnum.Max;
		UpdateButtons();
	}

	public void PlayButtonOnClick()
	{
		if (MCInput.IsLocked)
			return;

		if (Singleton<MCMusicManager>.CheckInstance(true))
		{
            Singleton<MCMusicManager>.Instance.Save();
		}

		// Refuses with the wrong sound when neither slot is Human.
		if ((Player0Type != (int)MCPlayerHID.AvatarEnum.Human) && (Player1Type != (int)MCPlayerHID.AvatarEnum.Human))
		{
			MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
			return;
		}

		if (!Singleton<MCInput>.CheckInstance(true))
			return;

		// Two humans need two controllers, so the required count is raised to 2. If MCInput then
		// reports too few, the count goes back to 1 and loading stops. The logged value is read
		// before the count changes.
		if (isSelectedOnlyHumans())
		{
			string msg = "PlayButtonOnClick => IsNumberOfPlayersHIDsOk : ";
			msg += Singleton<MCInput>.Instance.IsNumberOfPlayersHIDsOk().ToString();
			MCInput.SetNumberOfRequiredControls(2);
			Debug.Log(msg);
			if (!Singleton<MCInput>.Instance.IsNumberOfPlayersHIDsOk())
			{
				MCInput.SetNumberOfRequiredControls(1);
				return;
			}
		}

		if (Singleton<MCSceneLoadingManager>.CheckInstance(true))
		{
			MCSceneLoadingManager mcsceneloadingmanager = Singleton<MCSceneLoadingManager>.Instance;
			// The loader receives the choices before LoadSkirmish starts the scene.
			mcsceneloadingmanager.SkirmishLoaded = true;
			mcsceneloadingmanager.Player0Type = Player0Type;
			mcsceneloadingmanager.Player1Type = Player1Type;
			MCMusicManager.PlayOneShot(MCMusicManager.SoundID.StartEngine);
			mcsceneloadingmanager.LoadSkirmish(currentMapData.SceneToLoad);
		}
	}

	private void UpdateButtons()
	{
		// Can not play with itself.
		if (isSelectedOnlyAIs())
		{
			Player0Type = (int)MCPlayerHID.AvatarEnum.Human;
			Player1Type = (int)MCPlayerHID.AvatarEnum.AI;
		}

		UpdatePlayerButtonText(Player0ButtonText, Player0Type);
		UpdatePlayerButtonText(Player1ButtonText, Player1Type);

		// Play can be pressed only while at least one slot is Human.
		PlayButton.interactable = (Player0Type == (int)MCPlayerHID.AvatarEnum.Human) || (Player1Type == (int)MCPlayerHID.AvatarEnum.Human);
	}

	private void UpdatePlayerButtonText(Text buttonText, int playerType)
	{
		if (playerType == (int)MCPlayerHID.AvatarEnum.Human)
			buttonText.text = "Human";
		else
			buttonText.text = "AI";
	}

	private bool isSelectedOnlyHumans()
	{
		return (Player0Type == (int)MCPlayerHID.AvatarEnum.Human) && (Player1Type == (int)MCPlayerHID.AvatarEnum.Human);
	}

	private bool isSelectedOnlyAIs()
	{
		return (Player0Type != (int)MCPlayerHID.AvatarEnum.Human) && (Player1Type != (int)MCPlayerHID.AvatarEnum.Human);
	}

	/// <summary>
	/// Lets a held axis change a slot once; Update clears it when neither direction is held.
	/// </summary>
	private bool m_LockPlayerSeleciton = false;
	private void SelectPlayerType()
	{
		if (m_LockPlayerSeleciton)
			return;

		m_LockPlayerSeleciton = true;

		int oldPlayer0Type = Player0Type;
		int oldPlayer1Type = Player1Type;

		// The slot is chosen by matching the focused object's name against the button names, so
		// the two player buttons need distinct names. With nothing focused no slot changes.
		if (EventSystem.current.currentSelectedGameObject == null)
			return;
		// Both axis directions cycle the focused slot forward.
		if (EventSystem.current.currentSelectedGameObject.name == Player0Button.name)
		{
			Player0Type = (Player0Type + 1) % (int)MCPlayerHID.AvatarEnum.Max;
			UpdateButtons();
			PlayPlayerSelectionSound(oldPlayer0Type, Player0Type);
		}
		else if (EventSystem.current.currentSelectedGameObject.name == Player1Button.name)
		{
			Player1Type = (Player1Type + 1) % (int)MCPlayerHID.AvatarEnum.Max;
			UpdateButtons();
			PlayPlayerSelectionSound(oldPlayer1Type, Player1Type);
		}
	}

	private void PlayPlayerSelectionSound(int oldPlayerType, int newPlayerType)
	{
		// A changed type clicks. An unchanged one, such as a change UpdateButtons forced back,
		// plays the wrong sound.
		if (oldPlayerType != newPlayerType)
		{
			if (Singleton<MCMusicManager>.CheckInstance(true))
				MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1f);
		}
		else
		{
			if (Singleton<MCMusicManager>.CheckInstance(true))
				MCMusicManager.PlayOneShot(MCMusicManager.SoundID.TutorialWrong);
		}
	}

	void Update()
	{
		if (MCInput.IsLocked)
			return;

		if (Singleton<MCInput>.CheckInstance(true))
		{
			MCPlayerHID currentHid = MCInput.GetHID(0);
			if (currentHid == null)
				return;

			if (currentHid.AxisLeft())
			{
				SelectPlayerType();
			}
			else if (currentHid.AxisRight())
			{
				SelectPlayerType();
			}
			else
			{
				m_LockPlayerSeleciton = false;
			}

			// Only one of these runs per frame, checked in order L, R, Down, separately from the
			// axis handling.
			if (currentHid.ButtonLDown())
			{
				PrevMapButtonOnClick();
			}
			else if (currentHid.ButtonRDown())
			{
				NextMapButtonOnClick();
			}
			else if (currentHid.ButtonDownDown())
			{
				BackButtonOnClick();
			}
		}
	}

	public void PrevMapButtonOnClick()
	{
		int currentIndex = skirmishMapDatas.IndexOf(currentMapData);
		// Stepping back from index 0 wraps to the last map; for example, with 3 maps, 0 goes to 2.
		currentIndex = (currentIndex == 0) ? (skirmishMapDatas.Count - 1) : (currentIndex - 1);
		SetCurrentMapData(skirmishMapDatas[currentIndex]);
		if (Singleton<MCMusicManager>.CheckInstance(true))
			MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1f);
	}

	public void NextMapButtonOnClick()
	{
		int currentIndex = skirmishMapDatas.IndexOf(currentMapData);
		// Stepping forward wraps with modulo; for example, with 3 maps, 2 goes to 0.
		currentIndex = (currentIndex + 1) % skirmishMapDatas.Count;
		SetCurrentMapData(skirmishMapDatas[currentIndex]);
		if (Singleton<MCMusicManager>.CheckInstance(true))
			MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1f);
	}
	public void SetCurrentMapData(SkirmishMapData newCurrentMapData)
	{
		currentMapData = newCurrentMapData;
		// The thumbnail and title are taken from the selected entry.
		MapThumbnailImage.sprite = currentMapData.Thumbnail;
		MapNameText.text = currentMapData.Title;
	}

}
