using System;
using System.Collections.Generic;

namespace SynoRel.observable {

/// <summary>
/// Called by a UI widget with its value (a click passes null).
/// </summary>
public delegate void OnElementCallback(object value);

/// <summary>
/// Named properties and callbacks that the UI reads and watches.
/// </summary>
public interface IScope {
	void setProperty(Map<string, object> map);
	void setProperty(string key, object value);
	void monitorProperty(string key, Action<object> propertyChangeCallback);
	void stopMonitoring(string key, Action<object> callback);
	object getProperty(string key);
	OnElementCallback getCallback(string key);
	IEnumerable<string> getKeys();
	bool contains(string key);
}
}
