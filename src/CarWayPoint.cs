/*
 * Serializable record of one move from one board position to another. Visibility calls are routed
 * to Show or Hide, and ToString gives a readable form.
 */
using System;

[Serializable]
public class CarWayPoint
{
    public BoardPosition from;
    public BoardPosition to;

    Board board;

    // for serializer
    private CarWayPoint() { }

    public CarWayPoint(Board board, BoardPosition from, BoardPosition to)
    {
        this.from = from;
        this.to = to;
    }


    #region Properties

    public BoardPosition From
    {
        get { return from; }
    }

    public BoardPosition To
    {
        get { return to; }
    }
    #endregion

    /// <summary>
    /// Wywoływany podczas usuwania tego obiektu z kolejki
    /// </summary>
    public void OnRemove()
    {
    }

    /// <summary>
    /// A single flag selects Show when true and Hide when false.
    /// </summary>
    public void SetVisibility(bool visibility)
    {
        if (visibility)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
    }

    public void Hide()
    {
    }

    public override string ToString()
    {
        // Formats both endpoints with their own ToString, for example for logging.
        return string.Format("From: {0} To: {1}", this.from, this.to);
    }
    private void CheckArrow()
    {
    }
}
