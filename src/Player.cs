using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Evade
{
    /// <summary>
    /// A 10x10 square whose position is its centre.
    /// </summary>
    public class Player
    {
        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        Texture2D texture;
        Vector2 position;

        public Player(Vector2 position, Texture2D texture)
        {
            this.position = position;
            this.texture = texture;
        }

        /// <summary>
        /// Moves the object by adding to its position.
        /// </summary>
        /// <param name="vec">The vector to move the object by.</param>
        public void move(Vector2 vec)
        {
            position += vec;
        }

        /// <summary>
        /// Tries to put the position of the object back into the custom defined game window.
        /// </summary>
        /// <param name="width">The width of the window.</param>
        /// <param name="height">The height of the window.</param>
        public void clamp(int width, int height)
        {
            // Clamps the centre, not the square, to 0..width and 0..height.
            position.X = Math.Max(0, position.X);
            position.X = Math.Min(position.X, width);
            position.Y = Math.Max(0, position.Y);
            position.Y = Math.Min(position.Y, height);
        }

        /// <summary>
        /// Gets the current bounding rectangle of the object.
        /// </summary>
        /// <returns>A Rectangle with the position in it.</returns>
        public Rectangle getRectangle()
        {
            // Position (100, 100) gives X = (int)95.5 = 95, so the square covers 95 to 104 on each
            // axis.
            return new Rectangle((int)(position.X - 4.5), (int)(position.Y - 4.5), 10, 10);
        }

        public void draw(SpriteBatch batch)
        {
            batch.Draw(texture, getRectangle(), Color.White);
        }
    }
}
