/*
 * Shows the icon and upper-case name for a car's type, or hides both when given null. The Icon
 * child's Image and the first Text found in this object or its children are looked up on first use
 * and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameHUDSwitchCarInfo : MonoBehaviour {
	public Sprite FighterIcon;
	public Sprite HeavyIcon;
	public Sprite BerserkIcon;

	private Image myIcon;
	private Text myText;

	public GameHUDSwitchCarInfo() {}

	public void Set(Car car) {
		MyIcon.gameObject.SetActive(car != null);
		MyText.gameObject.SetActive(car != null);
		if(car != null) {
			// A car type that isn't listed leaves the previous icon and text in place.
			switch(car.carType) {
				case Car.CarType.Fighter:
					MyIcon.sprite = this.FighterIcon;
					MyText.text = "FIGHTER";
					break;
				case Car.CarType.Heavy:
					MyIcon.sprite = this.HeavyIcon;
					MyText.text = "HEAVY";
					break;
				case Car.CarType.Berserk:
					MyIcon.sprite = this.BerserkIcon;
					MyText.text = "BERSERK";
					break;
			}
		}
	}

	Image MyIcon {
		get {
			if( !this.myIcon ) {
				Transform ti = this.transform.Find("Icon");
				this.myIcon = ti.GetComponent<Image>();
			}
			return this.myIcon;
		}
	}

	Text MyText {
		get {
			if( !this.myText ) {
				this.myText = this.GetComponentInChildren<Text>();
			}
			return this.myText;
		}
	}
}
