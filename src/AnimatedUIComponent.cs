/*
 * Animates a UI element's rotation, scale, anchored offset and, optionally, the colour of listed
 * graphics, from their resting state toward authored targets and back. A run starts on select, on
 * Start or through Play. Each run is one AnimationCoroutine pass that lerps from the pose captured
 * at its start toward either the targets or the originals, as chosen by m_ReturnInProgress. The
 * end type decides what follows a forward run: a chained return run, a wait for OnDeselect, or
 * endless alternation. Scripted instances register under m_UniqueName with AnimatedUIController,
 * so Play and Stop can be reached by name, and they deregister on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform))]
public class AnimatedUIComponent : MonoBehaviour, IAnimatableUI, ISelectHandler, IDeselectHandler 
{
	public enum AnimationStartType
	{
		ON_SELECT,
		SCRIPTED,
        ON_START
	}

    public enum AnimationEndType
    {
        TIMEOUT,
        ON_DESELECT,
        LOOP
    }
		
	[SerializeField] AnimationStartType	m_AnimationStartType;
	[SerializeField] AnimationEndType	m_AnimationEndType;
	[Header("Unique name identifier.")]
	[SerializeField] [Tooltip("Use this name with AnimatedUIController::Play(string name) to play this animation via script. Works only in SCRIPT Animation Start Type. Will throw exception if name is not unique")] string	m_UniqueName = "animatable";


	[Header("Animation settings")]
	[SerializeField] AnimationCurve m_AnimationCurve;
	/// <summary>
	/// Length of one run in seconds. Every curve is sampled at elapsed time divided by this, so
	/// 0.15 s elapsed with 0.3 gives 0.5.
	/// </summary>
	[SerializeField] float m_AnimationTime		= 0.3f;
    /// <summary>
    /// When set, a forward run moves the element to the last sibling slot, which draws it above its
    /// siblings, and a return run puts it back at the index saved in Start.
    /// </summary>
    [SerializeField] bool m_ForceElementOnTop	= true;

	[Header("Target transforms for animation")]
    [SerializeField] Vector3 m_TargetRotation;
    [SerializeField] Vector3 m_TargetScale;
    [SerializeField] Vector3 m_TargetOffset;

    [Header("Color Animation settings")]
    [SerializeField] bool m_UseColorAnimation;
    [SerializeField] Gradient m_AnimationGradient;
    [SerializeField] AnimationCurve m_ColorCurve;
    [SerializeField] Graphic[] m_ComponentsToColorize;


    /// <summary>
    /// Pose read at the start of each run. Interpolation starts from here rather than from the
    /// originals, so a run that interrupts another carries on without a jump.
    /// </summary>
    Quaternion m_CurrentRotation;
    Vector3 m_CurrentScale;
    Vector3 m_CurrentOffset;

    /// <summary>
    /// Resting pose captured in Start; return runs head back to these values.
    /// </summary>
    Quaternion m_OriginalRotation;
	Vector3 m_OriginalScale;
	Vector3 m_OriginalOffset;

    /// <summary>
    /// Same length and order as m_ComponentsToColorize; it is allocated only when colour animation
    /// is usable at Start.
    /// </summary>
    Color[] m_OriginalColors;

    /// <summary>
    /// Set by Stop and cleared by Play. While it is set, a LOOP chain keeps choosing the return
    /// direction.
    /// </summary>
    bool m_ForceLoopStop;

    RectTransform m_RectTransform;

    /// <summary>
    /// Chooses the direction of the current run: true targets the originals and plays the gradient
    /// backwards.
    /// </summary>
    bool m_ReturnInProgress;

    private int m_OriginalSiblingIndex;

    /// <summary>
    /// True from the start of any run until a run started with lastCoroutine reaches its end.
    /// </summary>
    private bool m_Playing = false;
    
	/// <summary>
	/// The originals and the sibling index are read before any run can change them, and
	/// m_RectTransform must be set before an ON_START run uses it.
	/// </summary>
	void Start () {
        m_RectTransform = GetComponent<RectTransform>();

        m_OriginalRotation = m_RectTransform.localRotation;
        m_OriginalScale = m_RectTransform.localScale;
        m_OriginalOffset = m_RectTransform.anchoredPosition;

        m_OriginalSiblingIndex = transform.GetSiblingIndex();

        Register();

        // The original colours are read before an ON_START run can tint them.
        if (CanWeColorize()) {
            m_OriginalColors = new Color[m_ComponentsToColorize.Length];
            AssignComponentsOriginalColors();
        }

        if (m_AnimationStartType == AnimationStartType.ON_START) {
            StartCoroutine(AnimationCoroutine());
        }
	}

    void OnDestroy()
    {
        Deregister();
    }
    
	public void OnSelect(BaseEventData eventData)
	{		
		if ( m_AnimationStartType == AnimationStartType.ON_SELECT)
		{
            // Stopping every coroutine cancels a return run or a pending chain, so the new forward
            // run starts from the current pose.
            StopAllCoroutines();
            m_ReturnInProgress = false;
            StartCoroutine(AnimationCoroutine());
		}
	}
	
    public void OnDeselect(BaseEventData eventData)
    {
        // Only the end type is checked, so a return run starts on deselect whatever the start type
        // is.
        if (m_AnimationEndType == AnimationEndType.ON_DESELECT)
        {
            StopAllCoroutines();
            m_ReturnInProgress = true;
            StartCoroutine(AnimationCoroutine(true));
        }
    }

    private void SetElementOnTop()
    {
        if ( !m_ForceElementOnTop )
        {
            return;
        }

        transform.SetAsLastSibling();
    }

    private void ReturnElementToOriginalLayer()
    {
        if ( !m_ForceElementOnTop )
        {
            return;
        }

        transform.SetSiblingIndex(m_OriginalSiblingIndex);
    }
	
	/// <summary>
	/// lastCoroutine marks a chained or return run. At its end it clears m_Playing, restores the
	/// original colours and keeps TIMEOUT from chaining again.
	/// </summary>
	IEnumerator AnimationCoroutine (bool lastCoroutine = false) {
        m_Playing = true;

        if (m_ReturnInProgress) {
            ReturnElementToOriginalLayer();
        } else {
            SetElementOnTop();
        }

        m_CurrentRotation = m_RectTransform.localRotation;
        m_CurrentScale = m_RectTransform.localScale;
        m_CurrentOffset = m_RectTransform.anchoredPosition;
        
        // Time advances only after each frame's wait, so the first sampled fraction is 0 and every
        // sampled fraction is below 1.
        float dt = 0.0f;       
        while ( dt < m_AnimationTime ) {
            UpdateAnimation(dt);
            UpdateColor(dt);

            yield return new WaitForEndOfFrame ();
            dt += Time.deltaTime;
        }

        // yield return 0 waits one frame but does not end the coroutine, so the LOOP chaining
        // below still runs after it.
        if ( lastCoroutine ) 
        {
            m_Playing = false;
            RestoreColor();
            yield return 0;
        }
		
        // TIMEOUT chains one return run after the first. LOOP flips direction on each run, and once
        // Stop has set the flag it always returns. ON_DESELECT stops here and waits for OnDeselect.
        if ( m_AnimationEndType == AnimationEndType.TIMEOUT && !lastCoroutine ) {
            m_ReturnInProgress = true;
            StartCoroutine(AnimationCoroutine(true));
        } else if ( m_AnimationEndType == AnimationEndType.LOOP ) {
            m_ReturnInProgress = !m_ReturnInProgress;
            if (m_ForceLoopStop)
            {
                m_ReturnInProgress = true;
            }
            StartCoroutine(AnimationCoroutine(true));
        }
	}

    /// <summary>
    /// Reached only through RestoreColor, after the CanWeColorize check.
    /// </summary>
    void AssignOriginalColorsToComponents() {
        for (int i = 0; i < m_ComponentsToColorize.Length; i++) {
            m_ComponentsToColorize [i].color = m_OriginalColors [i];
        }
    }

    void AssignComponentsOriginalColors() {
        for (int i = 0; i < m_OriginalColors.Length; i++) {
            m_OriginalColors [i] = m_ComponentsToColorize [i].color;
        }
    }

    void UpdateAnimation(float dt) {

        if ( m_TargetRotation != Vector3.zero ) {
            UpdateRotationAnimation (dt);
        } 

        if ( m_TargetScale != Vector3.zero ) {
            UpdateScaleAnimation (dt);
        }

        if ( m_TargetOffset != Vector3.zero ) {
            UpdateOffsetAnimation (dt); 
        }
    }

    void UpdateRotationAnimation(float dt) {
        // The curve value is used unclamped, so curve values above 1 or below 0 carry the rotation
        // past the target or back behind the start.
        float time = m_AnimationCurve.Evaluate(dt/m_AnimationTime);
        Quaternion targetRotation = (m_ReturnInProgress ? m_OriginalRotation : Quaternion.Euler(m_TargetRotation));
        m_RectTransform.localRotation = Quaternion.LerpUnclamped(m_CurrentRotation, targetRotation, time);
    }

    void UpdateScaleAnimation(float dt) {
        float time = m_AnimationCurve.Evaluate(dt/m_AnimationTime);
        Vector3 targetScale =   (m_ReturnInProgress ? m_OriginalScale : m_TargetScale);
        // Example: from scale 1 toward 1.2, a curve value of 0.5 gives 1.1 and an overshooting
        // value of 1.1 gives 1.22.
        m_RectTransform.localScale = Vector3.LerpUnclamped(m_CurrentScale, targetScale, time);
    } 

    void UpdateOffsetAnimation(float dt) {
        float time = m_AnimationCurve.Evaluate(dt/m_AnimationTime);

        // Going forward, the destination is the original position plus the offset. When returning,
        // the zero offset makes it the original itself; for example, an original of (0, 50) with
        // an offset of (0, 20) heads to (0, 70) and then back to (0, 50).
        Vector3 targetOffset = (m_ReturnInProgress ? Vector3.zero : m_TargetOffset);
        Vector3 offset = Vector3.LerpUnclamped(m_CurrentOffset, m_OriginalOffset + targetOffset, time);
        m_RectTransform.anchoredPosition = offset;
    }

    void SetColor(Color color) {
        for (int i = 0; i < m_ComponentsToColorize.Length; i++) {
            m_ComponentsToColorize [i].color = color;
        }
    }

    private bool CanWeColorize() {
        // Colour work needs both a non-empty list and the flag. If the flag is off at Start,
        // m_OriginalColors is never allocated.
        return m_ComponentsToColorize.Length > 0 && m_UseColorAnimation;
    }

    private void RestoreColor() {
        if ( CanWeColorize() ) {
            AssignOriginalColorsToComponents();
        }
    }

    private void UpdateColor(float dt) {
        if ( ! CanWeColorize() ) {
            return;
        }

        // Colour uses its own curve but the same run time. Returning flips the sample, so a curve
        // value of 0.2 reads the gradient at 0.8 and the colours run back toward the gradient's
        // start.
        float time = m_ColorCurve.Evaluate(dt/m_AnimationTime);
        if ( m_ReturnInProgress ) {
            time = 1.0f - time;
        }

        Color animColor = m_AnimationGradient.Evaluate(time);
        SetColor(animColor);
    }

    public void Play() {
        // Play, Stop, Register and Deregister all do nothing unless the start type is SCRIPTED.
        if ( m_AnimationStartType != AnimationStartType.SCRIPTED ) {
            return;
        }

        StopAllCoroutines();
        m_ReturnInProgress = false;
        m_ForceLoopStop = false;
        StartCoroutine(AnimationCoroutine());
    }

    public void Stop() {
        if ( m_AnimationStartType != AnimationStartType.SCRIPTED ) {
            return;
        }

        StopAllCoroutines();
        m_ReturnInProgress = true;
        m_ForceLoopStop = true;
        // The return run starts without lastCoroutine. With TIMEOUT it chains a second return run,
        // and with LOOP the flag keeps every following run a return.
        StartCoroutine(AnimationCoroutine());
    }

    public void Register() {
        if ( m_AnimationStartType != AnimationStartType.SCRIPTED ) {
            return;
        }

        // Called from Start, so the controller can reach this component by m_UniqueName only after
        // Start has run.
        AnimatedUIController.GetInstance().Register(this, m_UniqueName);
    }

    public void Deregister() {
        if ( m_AnimationStartType != AnimationStartType.SCRIPTED ) {
            return;
        }

        // Called from OnDestroy with the same name that Register used.
        AnimatedUIController.GetInstance().Deregister(m_UniqueName);
    }

    public bool IsPlaying() {
        return m_Playing;
    }
}
