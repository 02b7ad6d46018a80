using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign story viewer: shows its pages one at a time, moving on with the Next button (or pad
/// R, as in the rulebook), and closes itself after the last page.
/// </summary>
public class StoryBook : MonoBehaviour
{
    public List<GameObject> pages;

    /// <summary>
    /// -1 while the book is closed.
    /// </summary>
    int currentPage = -1;
    int endPage = -1;

    /// <summary>
    /// Shows pages from up to, but not including, to (capped at the page count), so MapScript's
    /// Play(0, 21) shows all 21 pages and Play(0, 1) only the first.
    /// </summary>
    public void Play(int from, int to)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetActive(false);
        }
        endPage = Mathf.Min(to, pages.Count);
        ShowPage(from);
    }

    /// <summary>
    /// Next page, or closes the book after the last one.
    /// </summary>
    public void Next()
    {
        pages[currentPage].SetActive(false);
        ShowPage(currentPage + 1);
    }

    public void Stop()
    {
        currentPage = -1;
        gameObject.SetActive(false);
    }

    public bool IsPlaying()
    {
        return currentPage >= 0;
    }

    void Update()
    {
        if (MCInput.IsLocked)
        {
            return;
        }

        MCPlayerHID hid = MCInput.GetHID(0);
        if (hid != null && hid.ButtonRDown())
        {
            Next();
        }
    }

    void ShowPage(int index)
    {
        if (index >= endPage)
        {
            Stop();
            return;
        }
        currentPage = index;
        pages[currentPage].SetActive(true);
    }
}
