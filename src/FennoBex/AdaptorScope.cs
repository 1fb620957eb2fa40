/*
 * Holds properties set one key or one dictionary at a time in a MutableMap and reports each stored
 * value to the callback given at construction. Reads can turn a stored value into a float, or
 * parse it as a Color from text. The map is exposed so the owning scope can merge it with other
 * sources.
 */
using System;
using System.Collections.Generic;
using SynoRel;
using SynoRel.observable;

namespace FennoBex
{

	public class AdaptorScope
	{
		private MutableMap<string, object> mutableMap;
		private Action<string, object> onPropertyChange;

		char[] separators = new char[] { ',',':','(',')','\t' };
		/// <summary>
		/// These are stripped from the start of color text. For example, "RGBA(1, 0, 0, 1)" becomes
		/// "1, 0, 0, 1)".
		/// </summary>
		char[] rgba = new char[]{'R','G','B','A','('};

		public AdaptorScope (Action<string, object> onPropertyChange)
		{
			mutableMap = new MutableMap<string, object> ();
			this.onPropertyChange = onPropertyChange;
		}

		public Map<string, object> map {
			get {
				return this.mutableMap;
			}
		}

		private void addProperty(string key, object value)
		{
			mutableMap.add (key, value);
		}

		public void removeProperty(string key)
		{
			if (mutableMap.containsKey (key)) {
				mutableMap.remove (key);
			}
		}

		public void removeAllProperties()
		{
			mutableMap.clear ();
		}

		public void setProperty(string key,object value)
		{
			// A null value is ignored: the old value stays and no change is raised.
			if(value!=null){
				var type = value.GetType ();
				if (type.IsGenericType && type.GetGenericTypeDefinition ().Equals (typeof(List<>))) {
					// A List value is logged as an error but is still stored.
					LogUtil.logError(string.Format("not supported setProperty({0}, {1}) with value of type List<> ({2})",key,value,type));
				}
				setValueToDict (key, value);
			}
		}

		public void setProperty(Dictionary<string, object> dict)
		{
			// All the keys are removed first, so a key given null in the dictionary ends up
			// absent, because the null itself is never stored.
			foreach (var key in dict.Keys) {
				removeProperty (key);
			}
			foreach (var kv in dict) {
				setProperty (kv.Key, kv.Value);
			}
		}

		void setValueToDict(string key,object value)
		{
			if (mutableMap.containsKey(key)) {
				mutableMap[key] = value;
			} else {
				addProperty(key,value);
			}
			if (onPropertyChange != null) {
				onPropertyChange (key, value);
			}
		}

		object getProperty<T>(string key)
		{
			if (mutableMap.containsKey (key)) {
				if (typeof(T) == typeof(float) || typeof(T) == typeof(double)) {
					// Both float and double requests return a boxed float.
					return Convert.ToSingle(mutableMap [key]);
				}else if (typeof(T) == typeof(UnityEngine.Color)) {
				    var colorText= mutableMap [key].ToString();
					// Splitting "1, 0, 0, 1)" gives ["1"," 0"," 0"," 1",""]; the trailing ")" adds
					// an empty fifth part, which is why four or more parts are accepted.
					// float.Parse allows the leading spaces.
					var strs= colorText.TrimStart(rgba).Split(separators);
					if(strs.Length==3){
						// The three-argument Color leaves alpha at 1.
						return new UnityEngine.Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]));
					}
					else if(strs.Length >= 4){
						return new UnityEngine.Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));
					}
				}
				// Color text with fewer than three parts falls through to the raw stored value.
				return mutableMap [key];
			} else {
				return default(T);
			}
		}

		public object getProperty(string key)
		{
			return getProperty<object> (key);
		}

		public OnElementCallback getCallback(string key)
		{
			// OnElementCallback has no conversion branch, so the stored value is cast directly and
			// the cast throws if it is another type.
			return (OnElementCallback)getProperty<OnElementCallback> (key);
		}

		public IEnumerable<string> getKeys()
		{
			return mutableMap.getKeys;
		}

		public bool contains(string key)
		{
			return mutableMap.containsKey(key);
		}

		public void dispose()
		{
			removeAllProperties ();
		}
	}
}
