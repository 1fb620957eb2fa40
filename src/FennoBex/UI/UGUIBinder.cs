using UnityEngine;

namespace FennoBex.UI
{
	/// <summary>
	/// Binds the panel's scope to its GameObject: the object is active while the scope's
	/// "active" is true. Binding uGUI widgets to the scope's callbacks is the scene's part.
	/// </summary>
	public class UGUIBinder : MonoBehaviour
	{
		MonoScope scope;

		void Start()
		{
			scope = GetComponent<MonoScope> ();
			if (scope != null) {
				scope.monitorProperty (UIPanelElement.activeKey, onActiveChanged);
			}
		}

		void onActiveChanged(object value)
		{
			gameObject.SetActive (value is bool && (bool)value);
		}

		void OnDestroy()
		{
			if (scope != null) {
				scope.stopMonitoring (UIPanelElement.activeKey, onActiveChanged);
			}
		}
	}
}
