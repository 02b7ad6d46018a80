using UnityEngine;

/// <summary>
/// Dedicated for the GameHUD Popup windows - most of manual window.
/// </summary>
public class GameHudPopup : MonoBehaviour
{
    private MadCarnageBase m_mcb = null;

    /// <summary>
    /// Contains a reference to the global game instance.
    /// </summary>
    protected MadCarnageBase mcb
    {
        get
        {
            if (m_mcb == null)
            {
                InitMCB();
            }
            return m_mcb;
        }
    }
    
    /// <summary>
    /// Inits a reference to the MC base.
    /// </summary>
    protected void InitMCB()
    {
        if (m_mcb == null)
        {
            m_mcb = MadCarnageBase.Instance;
        }
    }
	
	/// <summary>
	/// Initilize this instance - override this function in the successor class.
	/// </summary>
	public virtual void Init()
	{
		
	}
}
