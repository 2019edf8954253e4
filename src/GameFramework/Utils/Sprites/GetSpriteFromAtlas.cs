/*
 * Looks up a sprite by name in a SpriteAtlas, either given directly or loaded from a Resources
 * path; the path overload hands the loaded atlas to the first.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace GameFramework.Utils.Sprites
{
    public static class GetSpriteFromAtlas
    {

        public static Sprite GetSpriteByName(SpriteAtlas atlas, string spriteName)
        {
            return atlas.GetSprite(spriteName);
        }

        public static Sprite GetSpriteByName(string pathToAtlas, string spriteName)
        {
            SpriteAtlas _atlas = (SpriteAtlas)Resources.Load(pathToAtlas, typeof(SpriteAtlas));
            return GetSpriteByName(_atlas, spriteName);
        }
    }  
}
