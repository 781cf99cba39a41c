using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.IO;

namespace Evade
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Player player;
        List<Enemy> enemies;
        SpriteFont font;
        Random random;
        /// <summary>
        /// Three states: starting shows the intro until Space is pressed, then play runs until
        /// gameOver, and Space on the game-over screen restarts.
        /// </summary>
        bool starting = true;

        Texture2D whitePixel;

        /// <summary>
        /// Counts enemies spawned this round, not time survived.
        /// </summary>
        int score = 0;
        /// <summary>
        /// Updated only on restart, so during the game-over screen score &gt; highScore still marks
        /// a new record.
        /// </summary>
        int highScore;

        bool gameOver = false;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            whitePixel = Content.Load<Texture2D>("whitePixel");
            font = Content.Load<SpriteFont>("ScoreFont");

            // The position is the centre of the player's 10x10 square, so this starts it
            // mid-screen.
            player = new Player(new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2), whitePixel);
            enemies = new List<Enemy>();
            random = new Random();

            //Get the highscore if any.
            try
            {
                // The relative path resolves against the process's current directory.
                using (StreamReader reader = new StreamReader("highscore.txt"))
                {
                    // An empty file makes ReadLine return null, which Convert.ToInt32 turns into
                    // 0.
                    highScore = Convert.ToInt32(reader.ReadLine());
                }
            }
            catch (FileNotFoundException)
            {
                // Only a missing file is treated as no score yet; other read errors propagate out
                // of LoadContent.
                highScore = 0;
            }
            catch (FormatException e)
            {
                Console.WriteLine(e.StackTrace);
                // Contents that are not a number end the game instead of starting with a guessed
                // score.
                Exit(); // We want to stop the game.
            }
            catch (OverflowException e) // The player shouldn't be able to reach the max number of points for an Int32, but just in case...
            {
                // A number outside the Int32 range is handled the same way.
                Console.WriteLine(e.StackTrace);
                Exit();
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            KeyboardState state = Keyboard.GetState();
            if (starting) //The game is loading/introducing (so to say)
            {
                if (state.IsKeyDown(Keys.Space)) //Allow player to start when he is ready.
                {
                    starting = false;
                }
            }
            else if (!gameOver) //If player hasn't died yet, update stuff!
            {
                //Spawn new enemy, changing spawn chance depending on the player's score.
                if (random.NextDouble() < (0.05 + score / 10000.0))
                {
                    // The chance per Update is 0.05 + score/10000: 5% at score 0 and 10% at 500.
                    // From 9500 on, NextDouble is always below 1.0, so every Update spawns.
                    enemies.Add(new Enemy(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, whitePixel));
                    // Each spawn scores a point, so spawn rate and score feed each other.
                    score++;
                }

                //Update player and enemy positions.
                foreach (Enemy shape in enemies)
                {
                    // Every enemy moves 2 pixels per Update, including one added this frame.
                    shape.move(2);
                    // With |=, one hit keeps gameOver true while the loop still moves the
                    // remaining enemies.
                    gameOver |= shape.Rectangle.Intersects(player.getRectangle()); //Sets gameOver to true if |= operation returns true.
                }

                //Update highscores if needed
                if (gameOver && score > highScore)
                {
                    //We know the file has already been openend and parsed so no need to check these exceptions again
                    using (StreamWriter writer = new StreamWriter("highscore.txt"))
                    {
                        // Runs only on the frame gameOver turns true, because later frames take
                        // the game-over branch.
                        writer.WriteLine(score);
                    }
                }

                //Update player position
                Vector2 direction = new Vector2();
                // Keys are summed, so opposite keys cancel out.
                if (state.IsKeyDown(Keys.Up))
                {
                    direction += new Vector2(0, -1);
                }
                if (state.IsKeyDown(Keys.Down))
                {
                    direction += new Vector2(0, 1);
                }
                if (state.IsKeyDown(Keys.Left))
                {
                    direction += new Vector2(-1, 0);
                }
                if (state.IsKeyDown(Keys.Right))
                {
                    direction += new Vector2(1, 0);
                }
                if (direction != Vector2.Zero)
                {
                    // Normalizing makes diagonals as fast as straight moves. The zero check is
                    // needed because normalizing a zero vector gives NaN.
                    direction.Normalize();
                }
                // Gives 4 pixels per Update; a diagonal becomes about (2.83, 2.83).
                direction *= 4;
                // The player moves after the collision test, so hits are checked against last
                // frame's position.
                player.move(direction);
                // Keeps the centre inside the viewport, so up to half the square can hang past an
                // edge.
                player.clamp(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

            }
            else if (state.IsKeyDown(Keys.Space))
            {
                // Holding Space here restarts at once, because this branch runs only on the
                // game-over screen.
                gameOver = false;
                // highScore catches up only now, after the game-over screen has compared against
                // the old value.
                if (score > highScore)
                {
                    highScore = score;
                }
                score = 0;
                // Re-centres the player the same way as LoadContent.
                player.Position = new Vector2(GraphicsDevice.Viewport.Width / 2, GraphicsDevice.Viewport.Height / 2);
                enemies.Clear();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            player.draw(spriteBatch);
            foreach (Enemy enemy in enemies)
            {
                enemy.draw(spriteBatch);
            }

            if (starting)
            {
                // The white pixel tinted black at 80% opacity dims the scene behind the text.
                spriteBatch.Draw(whitePixel, new Rectangle(0,0,GraphicsDevice.Viewport.Width,GraphicsDevice.Viewport.Height), Color.Black * 0.8f);
                // Subtracting half the measured text width centres each line horizontally.
                spriteBatch.DrawString(font, "Move with the arrow keys.", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Move with the arrow keys.").X / 2), GraphicsDevice.Viewport.Height/3), Color.White);
                spriteBatch.DrawString(font, "Evade the red blocks!", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Evade the red blocks!").X / 2), GraphicsDevice.Viewport.Height / 3 + 25), Color.White);
                spriteBatch.DrawString(font, "Current Highscore: " + highScore, new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Current Highscore: " + highScore).X / 2), GraphicsDevice.Viewport.Height / 2), Color.White);
                spriteBatch.DrawString(font, "Press space to start!", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Press space to start!").X / 2), GraphicsDevice.Viewport.Height / 3 * 2), Color.White);
            }
            else if (gameOver)
            {
                spriteBatch.Draw(whitePixel, new Rectangle(0,0,GraphicsDevice.Viewport.Width,GraphicsDevice.Viewport.Height), Color.Black * 0.8f);
                spriteBatch.DrawString(font, "Game Over!", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Game Over!").X / 2), GraphicsDevice.Viewport.Height / 3), Color.White);
                // Still true on this screen when the record was beaten, because highScore has not
                // been raised yet.
                if (score > highScore)
                {
                    spriteBatch.DrawString(font, "New highscore!! " + score + " Points!!", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("New highscore!! " + score + " Points!!").X / 2), GraphicsDevice.Viewport.Height / 2), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(font, "Score: " + score, new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Score: " + score).X / 2), GraphicsDevice.Viewport.Height / 3 + 25), Color.White);
                    spriteBatch.DrawString(font, "Highscore: " + highScore, new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Highscore: " + highScore).X / 2), GraphicsDevice.Viewport.Height / 3 + 50), Color.White);
                }
                spriteBatch.DrawString(font, "Press space to restart!", new Vector2(GraphicsDevice.Viewport.Width / 2 - (font.MeasureString("Press space to restart!").X / 2), GraphicsDevice.Viewport.Height / 3 * 2), Color.White);
            }
            else
            {
                // The left edge of the text sits at the centre, so the number grows to the right.
                spriteBatch.DrawString(font, "" + score, new Vector2(GraphicsDevice.Viewport.Width / 2, 20), Color.White);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
