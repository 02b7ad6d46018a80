/*
 * Every frame, shows the garage's upgrade points. While any upgrade is available it plays two
 * named animations through AnimatedUIController, and otherwise stops them.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageButton : MonoBehaviour {
    [SerializeField] Text m_ScrapIndicator;

    private void RunButtonAnimation() {
        AnimatedUIController.GetInstance().Play("MapGarageButton");
        AnimatedUIController.GetInstance().Play("MapGarageText");
    }

    private void StopButtonAnimation() {
        AnimatedUIController.GetInstance().Stop("MapGarageButton");
        AnimatedUIController.GetInstance().Stop("MapGarageText");
    }
	
	void Update () {
        // Without a GarageData instance, the error is logged on every frame.
        if (!Singleton<GarageData>.CheckInstance(true)) {
            Debug.LogError("No garage data!");
            return;
        }

        if (m_ScrapIndicator != null) {
            m_ScrapIndicator.text = Singleton<GarageData>.Instance.UpgradePoints.ToString();
        }

        // Play or Stop is sent every frame, not only when availability changes.
        if (Singleton<GarageData>.Instance.IsAnyUpgradeAvailable()) {
            RunButtonAnimation();
        } else {
            StopButtonAnimation();
        }
	}
}
