/*
 * Draws a row of sprite links for hit points and toggles two child indicators. Create builds one
 * child link per max HP point, centred on the bar, and Set swaps sprites so the first currentHP
 * links show full. The indicators are found by child name the first time they are toggled.
 */
using System.Collections.Generic;
using UnityEngine;

public class HPBar : MonoBehaviour
{
	[ShowOnly]
	public int maxHP = -1;
	[ShowOnly]
	public int currentHP = -1;

	public Sprite fullLinkSprite;
	public Sprite emptyLinkSprite;

	List<SpriteRenderer> hpLinks;

	Transform rocketIndicator;
	Transform ramCrashIndicator;

	void Awake()
	{
		ShowHideRocketIndicator(false);
		ShowHideRamCrashIndicator(false);
	}

	public void Create(int newMaxHP, int newCurrentHP = -1)
	{
		maxHP = newMaxHP;
		currentHP = newCurrentHP;

		// Building the bar again destroys the previous links first.
		if (hpLinks != null)
		{
			foreach (SpriteRenderer spriteRenderer in hpLinks)
			{
				Utils.SafeDestroy(spriteRenderer.gameObject);
			}
		}

		hpLinks = new List<SpriteRenderer>(maxHP);

		float linkSize = 0.1f;
		float totalSizeLng = newMaxHP * linkSize;
		// Links sit 0.1 apart and are centred. For example, 4 HP spans 0.4, so the links sit at
		// -0.2, -0.1, 0 and 0.1.
		float firstOffset = -(totalSizeLng * 0.5f);

		for (int i = 0; i < newMaxHP; i++)
		{
			GameObject go = new GameObject("HPBarLink_" + i);
			SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = fullLinkSprite;
			spriteRenderer.sortingLayerName = "Fxy_auta";
			spriteRenderer.sortingOrder = 99999;
			hpLinks.Add(spriteRenderer);
			go.transform.SetParent(transform);
			go.transform.localPosition = new Vector3(firstOffset, 0.0f, 0.0f);
			firstOffset += linkSize;
		}

		// A negative current value, -1 by default, fills the bar.
		Set(newCurrentHP < 0 ? maxHP : newCurrentHP);
	}

	public void Set(int newCurrentHP)
	{
		currentHP = newCurrentHP;
		// Create has to run first, since it builds hpLinks. For example, with max 4 and current 2,
		// links 0 and 1 are full and links 2 and 3 are empty.
		for (int i = 0; i < maxHP; i++)
		{
			if (i < currentHP)
			{
				hpLinks[i].sprite = fullLinkSprite;
			}
			else
			{
				hpLinks[i].sprite = emptyLinkSprite;
			}
		}
	}

	public void ShowHideRocketIndicator(bool showHide)
	{
		FindRocketIndicator();

		if (rocketIndicator != null)
			rocketIndicator.gameObject.SetActive(showHide);
	}

	public void ShowHideRamCrashIndicator(bool showHide)
	{
		FindRamCrashIndicator();

		if (ramCrashIndicator != null)
			ramCrashIndicator.gameObject.SetActive(showHide);
	}

	private void FindRocketIndicator()
	{
		// Once found, the child is cached. A failed lookup logs and is tried again on the next
		// toggle.
		if (rocketIndicator != null)
			return;

		rocketIndicator = transform.Find("RocketIndicator");
		if (rocketIndicator == null)
		{
			Debug.LogError("rocketIndicator == null");
		}
	}
	private void FindRamCrashIndicator()
	{
		if (ramCrashIndicator != null)
			return;

		ramCrashIndicator = transform.Find("RamCrashIndicator");
		if (ramCrashIndicator == null)
		{
			Debug.LogError("ramCrashIndicator == null");
		}
	}
}
