/*
 * Per-type MonoBehaviour singleton: Instance is found lazily, the first copy awakened survives
 * scene loads, and later duplicates destroy their GameObject.
 */
using UnityEngine;

public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;
	
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T) FindObjectOfType(typeof (T));
			}
			
			return instance;
		}
	}

	private void Awake()
	{
		if (instance == null || instance == this)
		{
			instance = this as T;
			DontDestroyOnLoad(gameObject);
			OnAwake();
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	protected virtual void OnAwake(){}
}
