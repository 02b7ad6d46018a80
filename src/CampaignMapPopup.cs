/*
 * A map-selection popup that shows a level's image and title. It hides on the down button and
 * starts loading that level on the right button, and ignores both while MCInput is locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMapPopup : SlideablePopup {
    [SerializeField] Image m_MapImage;
    [SerializeField] Button m_PlayButton;
    [SerializeField] Text m_Title;
    protected Button m_InstigatorButton;

    /// <summary>
    /// Stays -1 until Show passes a map index; PlayLevel loads whatever index is stored.
    /// </summary>
    protected int m_MapIndex = -1;

    public void Show(int mapIndex, Button instigatorButton) {
        m_MapIndex = mapIndex;
        m_InstigatorButton = instigatorButton;
        m_MapImage.sprite = Singleton<GameManager>.Instance.GetLevelImage(mapIndex);
        // The title comes from the TempMenuButton on the button that opened the popup.
        m_Title.text = instigatorButton.GetComponent<TempMenuButton>().SceneName;

        base.Show();
    }

    public override void Hide() {
        if (MCInput.IsLocked)
            return;

        base.Hide();
    }

    public void PlayLevel() {
        if (MCInput.IsLocked)
            return;

        if (Singleton<MCSceneLoadingManager>.CheckInstance(true)) {
            Hide();
            MCMusicManager.PlayOneShot(MCMusicManager.SoundID.StartEngine);
            Singleton<MCSceneLoadingManager>.Instance.LoadLevel(m_MapIndex);
        }
    }

    protected override void Update () {
        base.Update();

        // Input is read only while the popup is focused and after the slide-in has finished.
        if (!m_InFocus || !m_FinishedSliding)
            return;

        if (Singleton<MCInput>.CheckInstance(true)) {
            MCPlayerHID hid = MCInput.GetHID(0);
            if (hid == null)
            {
                return;
            }

            // Both checks run in the same frame. If both fire, the Hide inside PlayLevel returns
            // early because the popup is no longer shown, and the level still loads.
            if (hid.ButtonDownDown()) {
                Hide();
            }

            if (hid.ButtonRightDown()) {
                PlayLevel();
            }
        }
	}
}
