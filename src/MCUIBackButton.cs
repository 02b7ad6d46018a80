/*
 * Each frame, unless input is locked or player 0 has no device, clicks this object's Button when
 * ButtonDownDown reports true.
 */
using UnityEngine;
using UnityEngine.UI;

public class MCUIBackButton : MonoBehaviour
{
    void Update()
    {
        if (MCInput.IsLocked)
        {
            return;
        }
        MCPlayerHID hid = MCInput.GetHID(0);
        if (hid == null)
        {
            return;
        }

        if (hid.ButtonDownDown())
        {
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
