/*
 * The base component for scopes: a MonoBehaviour implementing IScope that leaves the map, key get
 * and set, watching, callback lookup, key listing and contains to subclasses, which
 * AGNamespaceScope finds in its parents.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SynoRel.observable;

public abstract class MonoScope : MonoBehaviour, IScope
{
	public abstract void setProperty (Map<string, object> map);
	public abstract void setProperty(string key,object value);
	public abstract void monitorProperty (string key, Action<object> propertyChangeCallback);
	public abstract void stopMonitoring(string key,Action<object> callback);
	public abstract object getProperty(string key);
	public abstract OnElementCallback getCallback(string key);
	public abstract IEnumerable<string> getKeys();
	public abstract bool contains(string key);
}
