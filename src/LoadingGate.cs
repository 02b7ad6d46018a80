/*
 * Drives a two-door loading screen overlay, either snapping both door RectTransforms into place or
 * playing their Animator states, and records the last requested state so callers can query it with
 * IsIn.
 */
using UnityEngine;

public class LoadingGate : Singleton<LoadingGate>
{
    public enum State { Undef, Opening, Open, Closing, Close};
    public GameObject	doorLeft;
    public GameObject	doorRight;

    private State		state;

    #region MonoBehaviour

    public bool IsIn(State stateToCheck)
    {
        return (state == stateToCheck);
    }

    void Start()
    {
        // Starting in Undef keeps the Close call below from being skipped by its early return, so
        // the doors begin shut.
        state = State.Undef;
        Close(true);
    }

	#endregion

    public void Open(bool instant)
    {
        if (state == State.Open)
        {
            return;
        }

        // Animators are disabled before the doors are moved so they cannot overwrite the set
        // positions; each door slides 640 units outward.
        if (instant)
        {
            doorLeft.GetComponent<Animator>().enabled = false;
            doorRight.GetComponent<Animator>().enabled = false;
            doorLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2(-640, 0);
            doorRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(640, 0);
        }
        else
        {
            doorLeft.GetComponent<Animator>().enabled = true;
            doorRight.GetComponent<Animator>().enabled = true;
            doorLeft.GetComponent<Animator>().Play("Open");
            doorRight.GetComponent<Animator>().Play("Open");
        }

        // The state changes as soon as the animation starts, not when it ends.
        state = State.Open;
    }

    public void Close(bool instant)
    {
        if (state == State.Close)
        {
            return;
        }

        if (instant)
        {
            doorLeft.GetComponent<Animator>().enabled = false;
            doorRight.GetComponent<Animator>().enabled = false;
            doorLeft.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            doorRight.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        else
        {
            doorLeft.GetComponent<Animator>().enabled = true;
            doorRight.GetComponent<Animator>().enabled = true;
            doorLeft.GetComponent<Animator>().Play("Close");
            doorRight.GetComponent<Animator>().Play("Close");
        }

        state = State.Close;
    }

}
