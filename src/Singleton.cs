/*
 * Lazily resolves one T: the first found in the scene, otherwise a new GameObject with T added,
 * then kept across scene loads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	static T m_Instance;
	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();

				if (m_Instance == null)
				{
					m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				DontDestroyOnLoad(m_Instance.gameObject);
			}
			return m_Instance;
		}
	}
}
