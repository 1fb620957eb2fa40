/*
 * Stores properties from two sources and broadcasts their changes to watchers. A whole observable
 * map set through setProperty(Map) is tracked by a MapScope. Single keys and dictionaries go to an
 * AdaptorScope, and both sources are created only when first needed. Reads go through merged,
 * which holds the map alone, the adaptor's map alone, or a MergedMap of both. Both sources report
 * changes to handlePropertyChange, which feeds the PropertyChangeBroadcaster, and the broadcaster
 * reads current values back through contains and getProperty.
 */
using System;
using UnityEngine;
using SynoRel.concurrent;
using SynoRel.observable;
using System.Collections.Generic;
using System.Linq;

namespace FennoBex
{
	public class AGScope : MonoScope
	{
		public string id="no id assigned";
		private PropertyChangeBroadcaster broadcaster;
		MapScope _mapScope;
		/// <summary>
		/// The first access creates the MapScope, so code that must not create it checks
		/// hasMapScope instead.
		/// </summary>
		MapScope mapScope {
			get {
				if(_mapScope==null){
					_mapScope = new MapScope(handlePropertyChange);
				}
				return _mapScope;
			}
		}

		bool hasMapScope{
			get {
				return _mapScope != null;
			}
		}

		AdaptorScope _adaptor;
		AdaptorScope adaptor{
			get {
				if(_adaptor==null){
					_adaptor = new AdaptorScope(handlePropertyChange);
					// Creating the adaptor rebuilds merged: if a map was already set, it is
					// combined with the adaptor's map; otherwise the adaptor's map alone becomes
					// merged.
					merged = hasMapScope?new MergedMap<string,object>(merged,_adaptor.map):_adaptor.map;
				}
				return _adaptor;
			}
		}

		bool hasAdaptor{
			get {
				return _adaptor != null;
			}
		}

		/// <summary>
		/// The broadcaster is given this scope's contains and getProperty, so a new watcher is
		/// first called with the value that merged currently holds.
		/// </summary>
		public AGScope(){
			if (broadcaster == null) {
				broadcaster = new PropertyChangeBroadcaster (this.contains,this.getProperty);
			}
		}

		Map<string, object> merged;

		public override void setProperty (Map<string, object> map)
		{
			// merged is replaced before mapScope dispatches a change for each entry, so a watcher
			// that reads back through getProperty during those calls already sees the new map.
			merged = hasAdaptor?new MergedMap<string,object>(map, adaptor.map):map;
			mapScope.setProperty(map);
		}

		public void removeProperty(string key)
		{
			// Only the adaptor's keys can be removed here, and reaching adaptor creates it if
			// absent. Keys from the whole map are untouched.
			adaptor.removeProperty (key);
		}

		void OnDestroy()
		{
			// dispose clears the watchers, and the broadcaster is then dropped, so later
			// monitorProperty calls only log.
			dispose ();
			if (broadcaster != null) {
				broadcaster.dispose ();
			}
			broadcaster = null;
		}

		public void dispose()
		{
			// A broadcaster that was already dropped is recreated here, so after dispose the scope
			// accepts watchers again.
			if (broadcaster != null) {
				broadcaster.dispose ();
			} else {
				broadcaster = new PropertyChangeBroadcaster (this.contains,this.getProperty);
			}
			if (_adaptor != null) {
				_adaptor.dispose ();
				_adaptor = null;
			}
			if (_mapScope != null) {
				mapScope.dispose ();
				_mapScope = null;
			}
			// With merged null, contains gives false and getProperty gives null until a source is
			// set again.
			merged = null;

		}

		public override void setProperty(string key,object value)
		{
			// The adaptor raises handlePropertyChange for each non-null value it stores.
			adaptor.setProperty (key,value);
		}

		public void setProperty(Dictionary<string,object> dict)
		{
			adaptor.setProperty (dict);
		}

		public override void monitorProperty (string key, Action<object> propertyChangeCallback)
		{
			if (broadcaster != null) {
				broadcaster.monitorProperty (key, propertyChangeCallback);
			} else {
				LogUtil.log ("Broadcaster is null");
			}
		}

		public override void stopMonitoring(string key, Action<object> callback)
		{
			if(broadcaster!=null){
				broadcaster.stopMonitoring (key, callback);
			}
		}

		void handlePropertyChange (string key, object value)
		{
			if (broadcaster != null) {
				broadcaster.issueChange (key, value);
			}
		}

		public override object getProperty(string key)
		{
			// The contains check covers both a null merged and a missing key, so an absent key
			// gives null.
			return contains (key) ? merged [key] : null;
		}

		public override OnElementCallback getCallback(string key)
		{
			// The cast throws if the stored value is not an OnElementCallback.
			return contains (key) ? (OnElementCallback)merged [key] : null;
		}

		static IEnumerable<string> empty = new List<string> ();
		public override IEnumerable<string> getKeys()
		{
			// The has-checks keep this from creating either source. A key held by both sources
			// appears twice.
			return (hasMapScope?mapScope.getKeys ():empty)
				.Concat (hasAdaptor?adaptor.getKeys ():empty);
		}

		public override bool contains(string key)
		{
			return merged!=null && merged.containsKey(key);
		}

	}

	/// <summary>
	/// Follows one observable map at a time. Setting a map records its keys, reports each existing
	/// entry as a change, and subscribes to the map's events until the map is replaced or disposed.
	/// </summary>
	public class MapScope
	{
		Map<string, object> map;
		private Action<string, object> onPropertyChange;
		Registration registration;
		HashSet<string> keySet = new HashSet<string>(); 
		public MapScope(Action<string, object> onPropertyChange)
		{
			this.onPropertyChange = onPropertyChange;
		}
		public void setProperty(Map<string,object> newMap)
		{
			if (map != null) {
				// The old map's subscription is dropped first so its later changes stop reaching
				// the scope.
				registration.unregister ();
				keySet.Clear ();
			}
			map = newMap;
			foreach(var pair  in newMap){
				var key = pair.Key;
				keySet.Add (key);
				dispatchPropertyChange (key, pair.Value);
			}
			// Three handlers are registered: additions dispatch and record the key, removals drop
			// the key without dispatching, and the third handler forwards key and value.
			registration=map.register(
									(key,value)=>{
										dispatchPropertyChange(key,value);
										addKey(key,value);
									},
									removeKey,
									dispatchPropertyChange
								);
		}

		/// <summary>
		/// Matches the three-argument handler shape and ignores the third argument.
		/// </summary>
		void dispatchPropertyChange(string key,object value, object dummy)
		{
			dispatchPropertyChange (key, value);
		}

		private void dispatchPropertyChange(string key,object value)
		{
			if (onPropertyChange != null) {
				onPropertyChange (key, value);
			}
		}

		private void addKey(string key,object value)
		{
			keySet.Add (key);
		}

		private void removeKey(string key,object value)
		{
			keySet.Remove (key);
		}

		public object getProperty(string key)
		{
			// This requires a map to have been set; map is null before that and after dispose.
			return map [key];
		}

		public OnElementCallback getCallback(string key)
		{
			return (OnElementCallback)map [key];
		}

		public IEnumerable<string> getKeys()
		{
			return keySet;
		}

		public bool contains(string key)
		{
			return map.containsKey(key);
		}

		public void dispose()
		{
			if (map != null) {
				registration.unregister ();
				keySet.Clear ();
				map = null;
			}
			onPropertyChange = null;
		}
	}
}
