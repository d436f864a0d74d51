/*
 * Keeps the first instance of T as Instance across scene loads and destroys the whole GameObject
 * of any later copy in its Awake.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get; private set; }

	// garde l'instance entre les scènes
	protected virtual void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this as T;
		DontDestroyOnLoad(gameObject);
	}
}
