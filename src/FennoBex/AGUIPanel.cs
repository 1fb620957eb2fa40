/*
 * An AGScope that, in Start, registers itself with UIController under its panel name, or under its
 * GameObject's name.
 */
using UnityEngine;
using SynoRel.observable;
using FennoBex.UI;

namespace FennoBex
{
	[RequireComponent(typeof(UGUIBinder))]
	public class AGUIPanel:AGScope
	{
		public string panelName;
		public bool useGameObjectName;

		void Start()
		{
			if (useGameObjectName) {
				panelName = gameObject.name;
			}

			UIController.instance.claimPanelNamespace (panelName, this);
		}

	}

}
