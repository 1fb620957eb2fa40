/*
 * Forwards property reads, writes and watches to the nearest MonoScope above its parent, joining
 * this component's namespace and a dot onto each key. Awake resolves the namespace, the prefix and
 * the upstream scope. Writes and watch changes that arrive before an upstream scope is known are
 * queued, and Start retries the lookup and drains the queue. Reads made in that state answer at
 * once with null, false or an empty list. getKeys works the other way: it filters the upstream
 * keys down to this namespace and strips the prefix.
 */
using UnityEngine;
using SynoRel.observable;
using System.Collections.Generic;
using System;
using SynoRel;
using System.Text;
using SynoRel.concurrent;
using System.Linq;

namespace FennoBex
{

	public class AGNamespaceScope : MonoScope
	{

		/// <summary>
		/// A null or empty value means no prefix, so keys pass through unchanged.
		/// </summary>
		public string Namespace;
		string prefix;
		public MonoScope upstreamScope;
		/// <summary>
		/// Each call to concat clears and refills this builder, and ToString returns a new string,
		/// so the builder holds nothing between calls.
		/// </summary>
		StringBuilder sb = new StringBuilder();
		Queue<Action> actionQueue = new Queue<Action>();
		public bool useGameObjectName;

		void Awake()
		{
			if(useGameObjectName){
				Namespace = gameObject.name;
			}
			// The search starts at the parent, so it never returns this scope itself.
			upstreamScope = transform.parent.FindInParents<MonoScope> ();
			// For example, Namespace "hud" gives the prefix "hud.", and the key "hp" is then sent
			// upstream as "hud.hp".
			prefix = string.IsNullOrEmpty (Namespace) ? string.Empty : concat(Namespace,"."); 
		}

		void Start(){
			if (upstreamScope == null) {
				upstreamScope = transform.parent.FindInParents<MonoScope> ();
			}
			// Calls made before a parent scope was found are replayed here in arrival order; with
			// no parent they stay queued.
			while(upstreamScope != null && actionQueue.Count>0){
				actionQueue.Dequeue ().dispatch ();
			}
		}

		string concat (string prefix, string key)
		{
			sb.Length = 0;
			sb.Append (prefix);
			sb.Append (key);
			return sb.ToString();
		}

		public override void setProperty (Map<string, object> map)
		{
			if (upstreamScope != null) {
				// Two key mappings are passed: one adds the prefix and the other strips it again,
				// so "hp" and "hud.hp" map to each other.
				upstreamScope.setProperty (
					map.mapKey (key=>concat(prefix,key),
						key=>key.ReplaceFirst(prefix,string.Empty)));
			} else {
				// Queued until Start; if no parent is found there either, the action stays queued
				// and never runs.
				actionQueue.Enqueue (()=>setProperty (map));
			}
		}

		public override void setProperty(string key,object value)
		{
			if (upstreamScope != null) {
				upstreamScope.setProperty (concat (prefix, key),value);
			} else {
				// The lambda captures key and value, so Start replays the exact call and takes the
				// forwarding branch once a parent exists.
				actionQueue.Enqueue (()=>setProperty (key, value));
			}
		}

		public override object getProperty(string key)
		{
			if (upstreamScope != null) {
				return upstreamScope.getProperty (concat (prefix, key));
			} else {
				// Reads are not queued; before a parent is found they give null rather than
				// waiting.
				return null;
			}
		}

		public override OnElementCallback getCallback(string key)
		{
			if (upstreamScope != null) {
				return upstreamScope.getCallback (concat (prefix, key));
			} else {
				return null;
			}
		}

		public override void monitorProperty(string key, Action<object> propertyChangeCallback)
		{
			if (upstreamScope != null) {
				upstreamScope.monitorProperty (concat (prefix, key),propertyChangeCallback);
			} else {
				// This lets a watcher registered during another component's Awake still be
				// attached once Start finds the parent.
				actionQueue.Enqueue (()=>monitorProperty(key,propertyChangeCallback));
			}
		}

		public override void stopMonitoring(string key, Action<object> callback)
		{
			if (upstreamScope != null) {
				upstreamScope.stopMonitoring (concat (prefix, key), callback);
			} else {
				actionQueue.Enqueue (()=>stopMonitoring (key, callback));
			}
		}

		public override IEnumerable<string> getKeys ()
		{
			if (upstreamScope != null) {
				// With no namespace, no prefix was added, so the upstream keys are returned as
				// they are.
				if (string.IsNullOrEmpty (Namespace)) {
					return upstreamScope.getKeys();
				} else {
					// This keeps keys whose first dot-separated segment equals Namespace. For
					// example, "hud.hp" splits to ["hud","hp"], matches, and comes back as "hp",
					// while "hudx.hp" is dropped.
					return upstreamScope.getKeys()
						.Where(x=>x.Split(new string[]{"."},StringSplitOptions.RemoveEmptyEntries)[0]==Namespace)
						.Select(x=>x.ReplaceFirst(prefix,string.Empty));
				}
			} else {
				return new List<string> ();
			}
		}

		public override bool contains(string key)
		{
			if (upstreamScope != null) {
				return upstreamScope.contains (concat (prefix, key));
			} else {
				return false;
			}
		}
	}
}
