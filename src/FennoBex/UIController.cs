using System.Collections.Generic;
using FennoBex.loader;
using SynoRel.observable;
using UnityEngine;

namespace FennoBex
{
	/// <summary>
	/// Loads the UI root and its panels, and binds each UI element to the panel claimed under its
	/// name, whichever of the two comes first.
	/// </summary>
	public class UIController
	{
		public static readonly UIController instance = new UIController ();

		GameObject root;
		Dictionary<string, AGUIPanel> panels = new Dictionary<string, AGUIPanel> ();
		Dictionary<string, Map<string, object>> elements = new Dictionary<string, Map<string, object>> ();

		/// <summary>
		/// The root is kept across scene loads.
		/// </summary>
		public GameObject loadRoot(string path)
		{
			var prefab = LocalResourceLoader.instance.loadPrefab (path);
			root = Object.Instantiate (prefab);
			root.name = prefab.name;
			Object.DontDestroyOnLoad (root);
			return root;
		}

		/// <summary>
		/// The panel is placed under the root and named after its prefab; a prefab without its
		/// own AGUIPanel gets one that takes the GameObject's name.
		/// </summary>
		public AGUIPanel loadPanel(string path)
		{
			var prefab = LocalResourceLoader.instance.loadPrefab (path);
			var go = Object.Instantiate (prefab, root.transform);
			go.name = prefab.name;
			var panel = go.GetComponent<AGUIPanel> ();
			if (panel == null) {
				panel = go.AddComponent<AGUIPanel> ();
				panel.useGameObjectName = true;
			}
			return panel;
		}

		public void attachUI(string name, Map<string, object> element)
		{
			elements [name ?? string.Empty] = element;
			AGUIPanel panel;
			if (panels.TryGetValue (name ?? string.Empty, out panel)) {
				panel.setProperty (element);
			}
		}

		public void claimPanelNamespace(string name, AGUIPanel panel)
		{
			panels [name ?? string.Empty] = panel;
			Map<string, object> element;
			if (elements.TryGetValue (name ?? string.Empty, out element)) {
				panel.setProperty (element);
			}
		}
	}
}
