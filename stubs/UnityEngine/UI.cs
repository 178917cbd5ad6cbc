// Stand-in for the Unity engine, not the engine itself: UI texts, images and buttons, UnityEvent and the scene manager.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public float fillAmount = 1;
	}

	// The host clicks a button with onClick.Invoke().
	public class Button : Behaviour {
		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener (UnityAction call) { listeners.Add(call); }
		public void Invoke () {
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene (string sceneName) { Host.Load(sceneName); }
	}
}
