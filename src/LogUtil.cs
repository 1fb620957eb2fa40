/*
 * Forwards messages, errors and exceptions to Unity's Debug log, each at its matching level.
 */
using System;
using UnityEngine;

/// <summary>
/// Logging through Unity's Debug.
/// </summary>
public static class LogUtil {
	public static void log(string message) {
		Debug.Log(message);
	}

	public static void logError(string message) {
		Debug.LogError(message);
	}

	public static void logException(Exception e) {
		Debug.LogException(e);
	}
}
