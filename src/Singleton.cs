/*
 * Gives each subclass T one shared static instance. The first object to run Awake claims it and
 * survives scene loads; later ones are destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	private static bool forceDontShowErrors = true;

	protected static T instance;

	public static T Instance
	{
		get
		{
			return instance;
		}
	}

	public static bool CheckInstance(bool showError = true)
	{
		if (!forceDontShowErrors && instance == null && showError)
			Debug.LogError(string.Format("===============> NIE MA: {0} <===============", typeof(T).ToString()));

		return instance != null;
	}

	protected virtual void Awake()
	{
		if (instance != null)
		{
			// A duplicate destroys its whole GameObject, not just this component, and returns
			// before it can overwrite instance.
			Destroy(gameObject);
			return;
		}

		instance = (T)this;

		DontDestroyOnLoad(this);
	}
}
