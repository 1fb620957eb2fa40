using UnityEngine;

namespace FennoBex {

/// <summary>
/// Debug lines for the screen; here they go to the log.
/// </summary>
public static class GUIDebug {
	public static void Log(string line) {
		Debug.Log(line);
	}
}
}
