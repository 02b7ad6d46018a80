/*
 * Shows comic pages in a HUD panel, either as a plain image or as scrollable text over a
 * background sprite. Play activates the panel and shows the first page, and ShowPage swaps what is
 * visible for each later page. The page buttons pass presses to the current Game when there is one
 * and play a click sound if a music manager exists. Update polls the first input device every
 * frame so the vertical axis scrolls the text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HudComics : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI bigText;
    public Button m_PrevButton;

    public Sprite TextPageBackgroundSprite;

    [SerializeField] private ScrollRect m_bigTextScrollRect;

    public void OnPrevPageButtonPressed()
    {
        var game = GetGame();
        if (game)
            game.OnComicsPrevPagePressed();

        if (Singleton<MCMusicManager>.CheckInstance(true))
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1.0f);
    }

    public void OnNextPageButtonPressed()
    {
        var game = GetGame();
        if (game)
            game.OnComicsNextPagePressed();

        if (Singleton<MCMusicManager>.CheckInstance(true))
            MCMusicManager.PlayOneShot(Singleton<MCMusicManager>.Instance.AudioSourceKlikB, 1.0f);
    }

    private Game GetGame()
    {
        var mad = MadCarnageBase.GetInstance();
        return mad ? mad.GetGame() : null;
    }

    private void Awake()
    {
    }

    public void Play(Comics comics)
    {
        // A null comics hides the panel. Otherwise Pages[0] is shown, so at least one page is
        // expected.
        gameObject.SetActive(comics != null);

        if (comics != null)
            ShowPage(comics.Pages[0]);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }

    public void ShowPage(Comics.Page page)
    {
        gameObject.SetActive(true);

        // An image page hides the text and only swaps the sprite. A text page with no textAsset
        // changes nothing, so the previous page's text and sprite stay on screen.
        if (page.type == Comics.Page.Type.Image)
        {
            bigText.gameObject.SetActive(false);
            image.sprite = page.sprite;
        }
        else
        {
            if (page.textAsset != null)
            {
                bigText.gameObject.SetActive(true);
                bigText.text = page.textAsset.text;
                // Setting (0, 1) puts each new text page back at its top.
                m_bigTextScrollRect.normalizedPosition = new Vector2(0, 1);
                if(page.sprite)
                {
                    image.sprite = page.sprite;
                }
                else
                {
                    // Text pages without their own sprite fall back to the shared background.
                    image.sprite = TextPageBackgroundSprite;
                }
            }

        }
    }

    private void OnScroll(float axisValue)
    {
        float scrollMultiplier = 0.45F;
        // For example, holding up at 60 fps adds 0.45 / 60 = 0.0075 to the normalized y each
        // frame, about 0.45 of the scroll range per second.
        m_bigTextScrollRect.normalizedPosition = new Vector2(0, m_bigTextScrollRect.normalizedPosition.y + axisValue * scrollMultiplier * Time.deltaTime);
    }

    private void Update()
    {
        if (Singleton<MCInput>.CheckInstance(true))
        {
            // Only device 0 scrolls. Down passes -1, which lowers the normalized y toward the
            // bottom of the text.
            MCPlayerHID hid = MCInput.GetHID(0);
            if (hid == null)
                return;

            if (hid.AxisDown())
                OnScroll(-1);

            if (hid.AxisUp())
                OnScroll(1);

        }
    }
}
