/*
 * Calls Player and Enemy directly, with no texture, to check their position rules: clamping the
 * player's centre to the window, and where blocks spawn and how they step.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Evade.Tests
{
    /// <summary>
    /// The rules of Player and Enemy, on the real classes (their texture is used only by draw).
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ClampKeepsThePlayersCentreInsideTheWindow()
        {
            // (-3, 500) clamps to (0, 480); adding (900, -600) gives (900, -120), clamped to (800,
            // 0); adding (-399.5, 240) gives (400.5, 240), inside, so it stays unrounded.
            var player = new Player(new Vector2(-3, 500), null);
            player.clamp(800, 480);
            Assert.Equal(new Vector2(0, 480), player.Position);
            player.move(new Vector2(900, -600));
            player.clamp(800, 480);
            Assert.Equal(new Vector2(800, 0), player.Position);
            player.move(new Vector2(-399.5f, 240));
            player.clamp(800, 480);
            Assert.Equal(new Vector2(400.5f, 240), player.Position);
        }

        [Fact]
        public void BlocksSpawnJustOutsideTheEdgeTheyComeFromAndCrossStraight()
        {
            var steps = new HashSet<Point>();
            // Over 400 random blocks, each of the four directions must appear and no other step.
            for (int i = 0; i < 400; i++)
            {
                var enemy = new Enemy(800, 480, null);
                Rectangle start = enemy.Rectangle;
                Assert.InRange(start.Width, 20, 99);
                Assert.InRange(start.Height, 20, 99);
                // Two calls of move(2) add up to 4 pixels along one axis.
                enemy.move(2);
                enemy.move(2);
                Point step = enemy.Rectangle.Location - start.Location;
                steps.Add(step);
                if (step.X == 0)
                {
                    // Upward blocks start with Top at 481, just below the window, downward ones
                    // with Bottom at -1; the X range keeps them within the window's width.
                    Assert.Equal(step.Y < 0 ? 481 : -1, step.Y < 0 ? start.Top : start.Bottom);
                    Assert.InRange(start.X, 0, 800 - start.Width);
                }
                else
                {
                    // Leftward blocks start with Left at 801, rightward ones with Right at -1.
                    Assert.Equal(step.X < 0 ? 801 : -1, step.X < 0 ? start.Left : start.Right);
                    Assert.InRange(start.Y, 0, 480 - start.Height);
                }
                Assert.Equal(start.Size, enemy.Rectangle.Size);
            }
            Assert.Equal(new HashSet<Point> { new Point(0, -4), new Point(0, 4), new Point(-4, 0), new Point(4, 0) }, steps);
        }
    }
}
