using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameClasses.Low
{
    // SpriteSheet is a class for storing info about sprite locations within a given Texture2D.
    public class SpriteSheet
    {
        Texture2D texture;
        Dictionary<int, Rectangle> spriteDefinitions;

        public SpriteSheet(Texture2D sheetTexture)
        {
            texture = sheetTexture;
            spriteDefinitions = new Dictionary<int, Rectangle>();
        }

        /// <summary>
        /// Dictionary.Add throws if the key is already present, so every sprite key must be unique.
        /// </summary>
        public void AddSourceSprite(int key, Rectangle rect)
        {
            spriteDefinitions.Add(key, rect);
        }

        // Includes Texture, useful for things like drawing obj shadow
        public Texture2D Texture { get { return texture; } }

        // Allows this[i] instead of SpriteDefinitions[i]
        public Rectangle this[int i] { get { return spriteDefinitions[i]; } }

        // Replaces spriteSheet.SpriteDefinitions[i] with a normal method call
        public void GetRectangle(ref int i,out Rectangle rect)
        {
            rect = spriteDefinitions[i];
        }
    }
}
