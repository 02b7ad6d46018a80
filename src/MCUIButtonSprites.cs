using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sprite, icon and text colour settings for each button state; the Check methods below always
/// return 0, so no state is ever reported as wrong.
/// </summary>
public class MCUIButtonSprites : MonoBehaviour
{
    [System.Serializable]
	public class StateInfo
	{
        public Sprite sprite = null;
        public Sprite icon = null;
        public bool textColorMod = false;
        public Color textColor = Color.white;

		// CHECK
		// Возвращает 0 если все в норме
		public int Check()
		{
			return 0;
		}

	}

    public StateInfo normal;
    public StateInfo pressed;
    public StateInfo highlighted;
    public StateInfo disabled;

    // CHECK
    // Возвращает 0 если все в норме
    public int Check()
    {
        return 0;
    }
       
}
