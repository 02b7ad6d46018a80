/*
 * One deploy button for a car type. It shows the remaining count as text, is enabled only while
 * cars remain, and forwards clicks with its player index and car type to the drop zone HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarDeployButton : MonoBehaviour {
    public Car.CarType CarType;

    public int PlayerIndex = -1;

    Text CarNumberText;
    MCUIButton button;

	void Awake() {
        FindCarNumberText ();
        FindButton ();
        // The lambda reads PlayerIndex and CarType at click time, so values set after Awake are
        // used.
        button.onClick.AddListener(()=>MadCarnageBase.GetInstance().hudGame.dropZoneHUD.OnClickDeployCarButton(PlayerIndex, CarType));
    }

    public void SetNumberOfCars(int numberOfCars) {
        FindCarNumberText ();
        if (numberOfCars > 0) {
            // A count of 3 shows as x3; zero or fewer clears the text.
            CarNumberText.text = "x" + numberOfCars;
        } else {
            CarNumberText.text = string.Empty;
        }
    }

    public void UpdateButton(int numberOfCars) {
        SetNumberOfCars (numberOfCars);
        FindButton ();
        SetActive (numberOfCars > 0);
    }

    public void SetActive(bool activity) {
        FindButton ();
        button.OnOff (activity);
    }

    /// <summary>
    /// The lookups are lazy, so SetNumberOfCars and SetActive also work when called before Awake.
    /// </summary>
    void FindCarNumberText() {
        if (CarNumberText == null) {
            Transform textTransform = transform.Find ("CarNumberText");
            CarNumberText = textTransform.GetComponent<Text> ();
        }
    }

    void FindButton() {
        if (button == null) {
            button = GetComponent<MCUIButton> ();
        }
    }
}
