/*
 * A popup that slides its rect vertically between an off-screen position and its authored position
 * while fading an optional backdrop. Show and Hide flip m_Shown, stop running coroutines, snap the
 * offset to the slide's start, and launch SlidePanel plus a backdrop fade. The coroutines only
 * write m_PopupOffset, and Update applies it to the rect every frame. m_FinishedSliding is false
 * during a slide, and subclasses read it together with m_InFocus to gate input. Awake must run
 * first, since it captures the positions and the backdrop's authored alpha.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SlideablePopup : GameHudPopup {
    [SerializeField] protected RectTransform m_PopupRect;
    [SerializeField] public Button m_FirstSelected; 
    [SerializeField] protected AnimationCurve m_PopupAnimationCurve;
    [SerializeField] protected AnimationCurve m_BackdropAnimationCurve;
    [SerializeField] protected Image m_Backdrop;

    [SerializeField] protected AudioClip m_SoundToPlayOnShow;
    [SerializeField] protected AudioClip m_SoundOnRolled;
    [SerializeField] protected AudioClip m_SoundToPlayOnHide;
    /// <summary>
    /// Fraction of the slide-in after which the rolled sound plays; with the 0.5 s slide, 0.95 is
    /// reached at 0.475 s.
    /// </summary>
    [SerializeField] protected float m_OnRolledSoundTime = 0.95f;

    /// <summary>
    /// Set in Awake to minus the screen height minus the popup height; for example, 1080 and 400
    /// give -1480.
    /// </summary>
    protected float m_OffScreenPosition = 0.0f;
    protected float m_DefaultPositionY = 0.0f;
    protected float m_PopupOffset = 0.0f;
    protected float m_PopupSlideTime = 0.5f;

    protected bool m_FinishedSliding = true;
    protected bool m_Shown = false;

    /// <summary>
    /// Read from the backdrop's colour in Awake; the fades run between 0 and this alpha.
    /// </summary>
    public float m_BackdropDefaultAlpha = 0.0f;

    public bool m_InFocus { get; private set; }

    public bool IsShowed {
        get {
            return m_Shown;
        }
    }

    public bool FinishedSliding {
        get {
            return m_FinishedSliding;
        }
    }

    public virtual void Show() {
        if (m_Shown) {
            return;
        }

        // This cancels a running slide-out, whose end would otherwise deactivate the popup.
        StopAllCoroutines();

        m_Shown = true;
        // Snapping off-screen first means a Show during a slide-out restarts the slide from
        // off-screen, not from where the panel was.
        m_PopupOffset = m_OffScreenPosition;
        ApplyPopupPosition();

        // The object is activated before StartCoroutine, which Unity does not allow on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(SlidePanel(1));
        if (m_Backdrop) { StartCoroutine(FadeBackdropIn()); }

        if (m_FirstSelected != null) {
            m_FirstSelected.Select();
        }

        m_InFocus = true;

        // Play sound
        if (m_SoundToPlayOnShow != null && Singleton<MCMusicManager>.CheckInstance(true)) {
            MCMusicManager.PlayOneShot(m_SoundToPlayOnShow, 1f);
        }
	}

    public virtual void Hide() {
        // An inactive popup is left alone, which also keeps StartCoroutine from running on it.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (!m_Shown) {
            return;
        }

        m_Shown = false;

        StopAllCoroutines();

        // A Hide during the slide-in jumps to the rest position before sliding out.
        m_PopupOffset = m_DefaultPositionY;
        ApplyPopupPosition();
        StartCoroutine(SlidePanel(-1));
        if (m_Backdrop) { StartCoroutine(FadeBackdropOut()); }

        m_InFocus = false;

        // Play sound
        if (m_SoundToPlayOnHide != null && Singleton<MCMusicManager>.CheckInstance(true)) {
            MCMusicManager.PlayOneShot(m_SoundToPlayOnHide, 1f);
        }
	}

    private IEnumerator FadeBackdropIn() {
        if (m_Backdrop == null) {
            yield return null;
        }

        // The backdrop is activated and set to alpha 0 with its RGB kept, so the fade always
        // starts transparent.
        m_Backdrop.gameObject.SetActive(true);
        m_Backdrop.color = new Color(m_Backdrop.color.r, m_Backdrop.color.g, m_Backdrop.color.b, 0.0f);

        float dt = 0.0f;
        while (dt < m_PopupSlideTime) {
            float alpha = Mathf.Lerp(0.0f, m_BackdropDefaultAlpha, m_BackdropAnimationCurve.Evaluate(dt / m_PopupSlideTime));
            m_Backdrop.color = new Color(m_Backdrop.color.r, m_Backdrop.color.g, m_Backdrop.color.b, alpha);
            yield return new WaitForEndOfFrame();
            dt += Time.deltaTime;
        }
        // The loop ends before the curve reaches its end, so the authored alpha is set here.
        m_Backdrop.color = new Color(m_Backdrop.color.r, m_Backdrop.color.g, m_Backdrop.color.b, m_BackdropDefaultAlpha);
    }

    private IEnumerator FadeBackdropOut() {
        if (m_Backdrop == null)
        {
            yield return null;
        }

        m_Backdrop.color = new Color(m_Backdrop.color.r, m_Backdrop.color.g, m_Backdrop.color.b, m_BackdropDefaultAlpha);
        float dt = 0.0f;
        while (dt < m_PopupSlideTime) {
            float alpha = Mathf.Lerp(m_BackdropDefaultAlpha, 0.0f, m_BackdropAnimationCurve.Evaluate(dt / m_PopupSlideTime));
            m_Backdrop.color = new Color(m_Backdrop.color.r, m_Backdrop.color.g, m_Backdrop.color.b, alpha);
            yield return new WaitForEndOfFrame();
            dt += Time.deltaTime;
        }

        // Ends with the backdrop deactivated; the end of a slide-out in SlidePanel also
        // deactivates it.
        m_Backdrop.gameObject.SetActive(false);
    }

    private void PlayOnRolledSound() {
        if (m_SoundOnRolled != null && Singleton<MCMusicManager>.CheckInstance(true)) {
            MCMusicManager.PlayOneShot(m_SoundOnRolled, 1f);
        }
    }

    private IEnumerator SlidePanel(int direction) {
        m_FinishedSliding = false;

        bool rollSoundPlayed = false;

        float dt = 0.0f;
        while (dt < m_PopupSlideTime) {
            float time = m_PopupAnimationCurve.Evaluate(dt / m_PopupSlideTime);
            if (direction < 0) {
                m_PopupOffset = Mathf.LerpUnclamped(m_DefaultPositionY, m_OffScreenPosition, time);
            }
            else {
                m_PopupOffset = Mathf.LerpUnclamped(m_OffScreenPosition, m_DefaultPositionY, time);
                // This is checked only on slide-in frames. If no frame falls between this fraction
                // and the end, the sound is skipped for that slide.
                if (dt / m_PopupSlideTime >= m_OnRolledSoundTime && !rollSoundPlayed) {
                    PlayOnRolledSound();
                    rollSoundPlayed = true;
                }
            }

            yield return new WaitForEndOfFrame();
            dt += Time.deltaTime;
        }

        // Only a slide-out that runs to the end deactivates the popup. A Show that stops it leaves
        // the popup active. A slide-in ends on the authored position, which the loop stops short of.
        if (direction < 0) {
            if (m_Backdrop) { m_Backdrop.gameObject.SetActive(false); }
            gameObject.SetActive(false);
        }
        else {
            m_PopupOffset = m_DefaultPositionY;
        }

        m_FinishedSliding = true;
    }
	
	virtual protected void Awake () {
        InitMCB();

        // Captured before the first ApplyPopupPosition moves the rect off-screen, since that move
        // overwrites the authored position.
        m_DefaultPositionY = m_PopupRect.anchoredPosition.y;
        m_OffScreenPosition = (-Screen.height) - m_PopupRect.sizeDelta.y;
        m_PopupOffset = m_OffScreenPosition;
        ApplyPopupPosition();

        m_InFocus = false;
        if (m_Backdrop) {
            m_BackdropDefaultAlpha = m_Backdrop.color.a;
            // The backdrop starts hidden; FadeBackdropIn activates it.
            m_Backdrop.gameObject.SetActive(false);
        }
	}

    protected void ApplyPopupPosition() {
        // X is always forced to 0, so any authored horizontal anchored position is overwritten.
        m_PopupRect.anchoredPosition = new Vector2(0.0f, m_PopupOffset);
    }

    virtual protected void Update () {
        // Reapplying every frame makes the coroutines' offset visible and keeps the rect pinned to
        // the offset between slides.
        ApplyPopupPosition();
    }
}
