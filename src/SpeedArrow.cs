/*
 * Places an arrow at a position, turns its nodes root about z and sets its length, and can fade
 * every SpriteRenderer under that root.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpeedArrow : MonoBehaviour
{
	private SpeedArrowNodesRoot nodesRoot;

	private void Awake()
	{
		// includeInactive is true, so an inactive nodes root is still found; Set and SetOpacity
		// both need it.
		nodesRoot = GetComponentInChildren<SpeedArrowNodesRoot>(true);
	}

	public void Set(Vector3 pos, int length, float angle)
	{
		transform.position = pos;

		Vector3 eulerAngles = nodesRoot.transform.localEulerAngles;
		eulerAngles.z = angle;
		nodesRoot.transform.localEulerAngles = eulerAngles;

		nodesRoot.setLength(length);
	}

	public void SetOpacity(float opacity)
	{
		SetOpacity(nodesRoot.transform, opacity);
	}

	private void SetOpacity(Transform node, float opacity)
	{
		SpriteRenderer spriteRenderer = node.GetComponent<SpriteRenderer>();
		if (spriteRenderer)
		{
			Color color = spriteRenderer.color;
			color.a = opacity;
			spriteRenderer.color = color;
		}

		// Recursion reaches every descendant, so sprites nested at any depth get the same alpha.
		for (int i = 0; i < node.transform.childCount; ++i)
			SetOpacity(node.transform.GetChild(i), opacity);
	}
}
