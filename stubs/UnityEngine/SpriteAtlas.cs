// Stand-in for the Unity engine's sprite atlases (UnityEngine.U2D): art is missing, so an atlas
// hands out a blank sprite carrying the asked-for name.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public int spriteCount => sprites.Count;

        public Sprite GetSprite(string name)
        {
            if (!sprites.TryGetValue(name, out Sprite sprite))
            {
                sprite = new Sprite { name = name };
                sprites[name] = sprite;
            }
            return sprite;
        }
    }
}
