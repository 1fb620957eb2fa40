/*
 * Keeps a static name-to-sprite lookup shared by every live holder. Awake adds this holder's
 * sprites, and for a duplicate name the holder that woke last wins. OnDestroy removes a name only
 * if it still maps to this holder's sprite and no remaining holder lists that sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using SynoRel;
using SynoRel.concurrent;

namespace FennoBex
{
	public class SpriteAtlasHolder : MonoBehaviour
	{
		public string atlasName = string.Empty;
		public List<Sprite> sprites = new List<Sprite> ();

		static readonly Dictionary<string, Sprite> spriteMap = new Dictionary<string, Sprite>();
		static readonly List<SpriteAtlasHolder> holders = new List<SpriteAtlasHolder>();

		void Awake()
		{
			holders.Add (this);
			foreach (var sprite in sprites) {
				spriteMap [sprite.name] = sprite;
			}
		}

		void OnDestroy()
		{
			holders.Remove (this);
			foreach (var sprite in sprites) {
				Sprite found;
				if (spriteMap.TryGetValue (sprite.name, out found) && found == sprite && !holders.Exists (h => h.sprites.Contains (sprite))) {
					spriteMap.Remove (sprite.name);
				}
			}
		}

		public static bool tryGetSprite(string spriteName,out Sprite sprite){
			return spriteMap.TryGetValue (spriteName, out sprite);
		}
	}
}
