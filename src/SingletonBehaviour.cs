using UnityEngine;

/// <summary>
/// Base of the scene's single managers. Instance is looked up while it is unset or destroyed, so a
/// caller reaches the object before its Awake has run and a reloaded scene finds its new one.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	private static T m_instance;

	public static T Instance {
		get {
			if (m_instance == null) {
				m_instance = FindObjectOfType<T>();
			}
			return m_instance;
		}
	}

	public virtual void Awake() {
		m_instance = this as T;
	}
}
