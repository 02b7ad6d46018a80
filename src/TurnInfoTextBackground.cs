/*
 * Slides a text banner down from its resting height, swaps in new text and colour, then slides it
 * back up whenever new content is requested. Set records the request and restarts the HideSetShow
 * coroutine. MCInit, run from Awake, first parks the banner at the hidden height of -100. Both
 * slides use the same curve and take time in proportion to the distance travelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TurnInfoTextBackground : MonoBehaviour
{
    public AnimationCurve ShowHideTimeMod;

    private Text _uitext;
    private string _newText;
    private Color _newColor;
    private bool _isInitialized;
    private Coroutine hideSetShow;

    private RectTransform myRectTransform;
    private float showHideDuration = 0.35f;
    public RectTransform MyRectTransform
    {
        get
        {
            if (myRectTransform == null)
            {
                myRectTransform = GetComponent<RectTransform>();
            }

            return myRectTransform;
        }
    }

    public void Set(Text uitext, string newText, Color newColor)
    {
        // Repeated requests for the same text and colour are ignored; the comparison is with the
        // last request, not with what is currently shown.
        if (_newText == newText && _newColor == newColor)
            return;

        _uitext = uitext;
        _newText = newText;
        _newColor = newColor;


        // Until MCInit has run, the values are only stored and no animation starts.
        if (!_isInitialized)
        {
            return;
        }



        // A new request interrupts the running slide, and the next run starts from wherever the
        // banner stopped, so its slide is shorter.
        if (hideSetShow != null)
        {
            StopCoroutine(hideSetShow);
            hideSetShow = null;
        }

        hideSetShow = StartCoroutine(HideSetShow());
    }

    IEnumerator HideSetShow()
    {
        //hide
        {
            Vector2 startPos = MyRectTransform.anchoredPosition;
            Vector2 targetPos = startPos;
            Vector2 pos = startPos;

            targetPos.y = -100;

            float distToMove = targetPos.y - startPos.y;

            if (!Utils.IsZero(distToMove))
            {
                // Duration scales with distance at 0.35 s per 108 units: the full trip from 8 to
                // -100 takes 0.35 s, and a 54-unit trip takes 0.175 s.
                float hideDuration = Mathf.Abs(distToMove) / 108f * showHideDuration;

                float tm = 0;
                while (tm < hideDuration)
                {
                    float ratio = tm / hideDuration;
                    // The curve remaps normalised time from 0 to 1 into progress along the path.
                    ratio = ShowHideTimeMod.Evaluate(ratio);

                    pos = startPos;
                    pos.y += ratio * distToMove;


                    MyRectTransform.anchoredPosition = pos;

                    tm += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                //make sure at the end
                MyRectTransform.anchoredPosition = targetPos;
            }
        }

        // The content is swapped between the two slides, while the banner sits at -100.
        _uitext.text = _newText;
        _uitext.color = _newColor;

        //show
        {
            Vector2 startPos = MyRectTransform.anchoredPosition;
            Vector2 targetPos = startPos;
            Vector2 pos = startPos;

            targetPos.y = 8;

            float distToMove = targetPos.y - startPos.y;

            if (!Utils.IsZero(distToMove))
            {
                float showDuration = Mathf.Abs(distToMove) / 108f * showHideDuration;

                float tm = 0;
                while (tm < showDuration)
                {
                    float ratio = tm / showDuration;
                    ratio = ShowHideTimeMod.Evaluate(ratio);

                    pos = startPos;
                    pos.y += ratio * distToMove;


                    MyRectTransform.anchoredPosition = pos;

                    tm += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }

                //make sure at the end
                MyRectTransform.anchoredPosition = targetPos;

            }
        }

        // Clearing the handle marks that no slide is running.
        hideSetShow = null;
	yield return null;
    }

    void Awake()
    {
        MCInit();
    }

    public void MCInit()
    {
        if (!_isInitialized)
        {

            Vector2 pos = MyRectTransform.anchoredPosition;
            pos.y = -100;              //start at that pos
            MyRectTransform.anchoredPosition = pos;

            _isInitialized = true;
        }
    }
}
