using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Evade
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// A block that spawns just outside the screen and travels in one fixed direction.
    /// </summary>
    public class Enemy
    {
        Rectangle rectangle;
        Texture2D texture;

        Direction dir;

        public Rectangle Rectangle
        {
            get
            {
                return rectangle;
            }
        }


        public Enemy(int gameWidth, int gameHeight, Texture2D texture)
        {
            this.texture = texture;
            initialize(gameWidth, gameHeight);
        }

        /// <summary>
        /// Initializes the enemy with a (semi)random width and height and direction.
        /// </summary>
        /// <param name="gameWidth">Window width</param>
        /// <param name="gameHeight">Window height</param>
        private void initialize(int gameWidth, int gameHeight)
        {
            Random random = new Random();
            // The upper bound is exclusive, so sizes run from 20 to 99.
            int width = random.Next(20, 100);
            int height = random.Next(20, 100);
            int x = 0;
            int y = 0;
            // Next(4) yields 0 to 3, matching the four values in declaration order, so the default
            // case is never reached.
            dir = (Direction)random.Next(4);
            switch (dir)
            {
                case Direction.Up: //Bottom to top
                    y = gameHeight + 1; //Place one pixel under out of bounds to prevent collige with edge
                    // Keeps the whole block within the screen's width. A viewport narrower than
                    // the block makes Next throw.
                    x = random.Next(gameWidth - width); //Make sure the game won't try to generate in viewport on the right side
                    break;
                case Direction.Down: //Top to bottom
                    // The bottom edge sits at -1, just above the screen.
                    y = -1 - height;
                    x = random.Next(gameWidth - width);
                    break;
                case Direction.Left:
                    y = random.Next(gameHeight - height);
                    x = gameWidth + 1;
                    break;
                case Direction.Right:
                    y = random.Next(gameHeight - height);
                    // The right edge sits at -1, just left of the screen.
                    x = -1 - width;
                    break;
                default:
                    throw new Exception("Random was higher than possible? :S Halp"); // Should not occur, ever
            }
            rectangle = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Moves the object forward.
        /// </summary>
        /// <param name="amount">The amount of pixels to move the object by.</param>
        public void move(int amount)
        {
            // The direction is set once at spawn, so the block travels in a straight line.
            switch (dir)
            {
                case Direction.Up:
                    rectangle.Offset(0, -amount);
                    break;
                case Direction.Down:
                    rectangle.Offset(0, amount);
                    break;
                case Direction.Left:
                    rectangle.Offset(-amount, 0);
                    break;
                case Direction.Right:
                    rectangle.Offset(amount, 0);
                    break;
                default:
                    throw new Exception("Impossible");
            }
        }

        /// <summary>
        /// Draws the enemy using the given batch object.
        /// </summary>
        /// <param name="batch">The spritebatch object to draw with.</param>
        public void draw(SpriteBatch batch)
        {
            // Half-transparent red, so overlapping blocks show darker.
            batch.Draw(texture, rectangle, Color.Red * 0.5f);
        }
    }
}
