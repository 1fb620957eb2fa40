/*
 * Keeps a list of watchers for each key and calls them when issueChange reports a new value. A new
 * watcher is called at once with the current value, read through queryFn, if containsFn reports
 * the key. A key's entry is dropped once its last watcher stops.
 */
using System;
using SynoRel;
using SynoRel.concurrent;
using System.Collections.Generic;

namespace FennoBex
{
	public class PropertyChangeBroadcaster
	{
		Dictionary<string,List<Action<object>>> propertyChangeCallbacks = new Dictionary<string,List<Action<object>>>(10);
		private Function<string,bool> containsFn;
		private Function<string,object> queryFn;

		public PropertyChangeBroadcaster (Function<string,bool> containsFn,Function<string,object> queryFn)
		{
			this.queryFn=queryFn;
			this.containsFn=containsFn;
		}

		/// <summary>
		/// Shared scratch field reused by monitorProperty and stopMonitoring.
		/// </summary>
		List<Action<object>> keyCallbacks;

		public void monitorProperty (string key, Action<object> propertyChangeCallback)
		{
			
			if(!propertyChangeCallbacks.TryGetValue(key, out keyCallbacks)){
				keyCallbacks = new List<Action<object>> ();
				propertyChangeCallbacks.Add (key,keyCallbacks);
			}
			keyCallbacks.Add(propertyChangeCallback);
			if (containsFn (key) ) {
				// This first call runs synchronously inside monitorProperty.
				propertyChangeCallback (queryFn(key));
			}
		}

		public void stopMonitoring(string key,Action<object> callback)
		{
			if(propertyChangeCallbacks.TryGetValue(key, out keyCallbacks)){
				// List.Remove drops only the first match, so a callback added twice stays
				// registered once.
				keyCallbacks.Remove(callback);
				if(keyCallbacks.Count==0){
					propertyChangeCallbacks.Remove (key);
					keyCallbacks = null;
				}
			}
		}

		public void issueChange(string key,object value)
		{
			List<Action<object>> callbacks;
			if (propertyChangeCallbacks.TryGetValue (key, out callbacks)) {
				// Count is read on every pass, so a watcher added during dispatch is also called
				// this round.
				for (int i = 0; i < callbacks.Count; i++) {
					Action<object> callback = callbacks [i];
					callback.dispatch (value);
					// One that stopped itself or an earlier watcher shifted the rest back by one.
					if (i < callbacks.Count && callbacks [i] != callback) i--;
				}
			}
		}

		public IEnumerable<string> monitoredKeys {
			get { 
				return propertyChangeCallbacks.Keys;
			}
		}

		public void dispose()
		{
			propertyChangeCallbacks.Clear();
		}
	}
}
