/*
 * Plays the built game through GameRun and checks each screen by counting pixels in screenshots:
 * lit text bands at fixed heights, the grey or white pixel under the player, and red block pixels.
 * Each test starts its own game process with its own highscore.txt, and that file appearing or
 * changing is read as the end of a round.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Evade.Tests
{
    /// <summary>
    /// Each job of the game, played on the built program. One class, so xunit runs them one at a
    /// time.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Strong red with almost no green or blue, so neither white text nor the grey dimmed
        /// player match.
        /// </summary>
        static readonly Func<Color, bool> red = c => c.R > 100 && c.G < 20 && c.B < 20;

        /// <summary>
        /// Counts the lit (text or player) pixels of the line that the game draws at height y.
        /// </summary>
        static int Text(byte[] shot, int y)
        {
            // Only green is tested, so white text and the white player count, while red blocks (G
            // below 20) and the dimmed player (51) do not; the band runs 22 pixels down from y.
            return GameRun.Count(shot, new Rectangle(0, y, GameRun.Width, 22), c => c.G > 128);
        }

        static bool Dimmed(byte[] shot)
        {
            // The probe reads 51,51,51 while the player is dimmed and white during a round, so red
            // under 100 tells them apart.
            return GameRun.Pixel(shot, GameRun.Probe.X, GameRun.Probe.Y).R < 100;
        }

        [Fact]
        public void StartsOnTheIntroWithTheRecordFromHighscoreTxt()
        {
            int withoutFile = IntroRecordLine(null);
            // The record line must gain more than 40 lit pixels from the digits of 12345.
            Assert.True(IntroRecordLine("12345") > withoutFile + 40, "the record line does not show 12345");
        }

        /// <summary>
        /// Checks the intro screen and returns the lit pixels of its record line.
        /// </summary>
        static int IntroRecordLine(string highscore)
        {
            using (var game = new GameRun(highscore))
            {
                Assert.Equal("Evade", GameRun.Run("xdotool", "getwindowname " + game.Window));
                byte[] shot = null;
                Assert.True(GameRun.Until(() => Text(shot = game.Shot(), 320) > 0, 10), "no intro");
                // 800 × 480 × 3 = 1,152,000 bytes, the size GameRun.Pixel indexes by.
                Assert.Equal(GameRun.Width * GameRun.Height * 3, shot.Length);
                Assert.Equal(new Color(51, 51, 51), GameRun.Pixel(shot, GameRun.Probe.X, GameRun.Probe.Y));
                Assert.True(Text(shot, 160) > 0 && Text(shot, 185) > 0);
                return Text(shot, GameRun.Height / 2);
            }
        }

        [Theory]
        [InlineData("ten")]
        [InlineData("2147483648")]
        public void ABadHighscoreTxtPrintsTheStackTraceAndCloses(string highscore)
        {
            using (var game = new GameRun(highscore))
            {
                Assert.True(game.Process.WaitForExit(30000), "the game did not close");
                Assert.Contains("at Evade.Game1.LoadContent()", game.Process.StandardOutput.ReadToEnd());
                Assert.Equal(0, game.Process.ExitCode);
            }
        }

        [Fact]
        public void SpaceStartsARoundOfRedBlocksWithTheScoreAtTheTop()
        {
            using (var game = new GameRun(null))
            {
                game.Start();
                byte[] shot = null;
                var window = new Rectangle(0, 0, GameRun.Width, GameRun.Height);
                // Polls until some red shows and the player is no longer dimmed.
                Assert.True(GameRun.Until(() => GameRun.Count(shot = game.Shot(), window, red) > 0 && !Dimmed(shot), 10), "no blocks");
                Assert.True(Text(shot, 20) > 0, "no score");
                Assert.Equal(0, Text(shot, 160));
            }
        }

        [Fact]
        public void ArrowKeysMoveThePlayerFourPixelsAnUpdate()
        {
            for (int attempt = 1; ; attempt++)
            {
                using (var game = new GameRun(null))
                {
                    game.Start();
                    Point centre = game.Player();
                    // Left and Right held together must cancel out.
                    game.Keys("keydown --delay 0 Left+Right sleep 0.3 keyup --delay 0 Left+Right");
                    Point cancelled = game.Player();
                    game.Keys("keydown Right sleep 0.3 keyup Right");
                    Point right = game.Player();
                    game.Keys("keydown --delay 0 Down+Left sleep 0.3 keyup --delay 0 Down+Left");
                    Point diagonal = game.Player();
                    // A round that ends writes highscore.txt; attempts 1 and 2 are replayed then,
                    // but the third is checked whatever happened.
                    if (File.Exists(game.HighscoreFile) && attempt < 3)
                    {
                        continue; // A block ended the round on the way: play it again.
                    }
                    // Player returns the square's top-left corner.
                    Assert.Equal(new Point(395, 235), centre);
                    Assert.Equal(centre, cancelled);
                    int step = right.X - centre.X;
                    Assert.Equal(centre.Y, right.Y);
                    // At four pixels an update, 0.3 s must give at least ten updates and a
                    // multiple of 4.
                    Assert.True(step >= 40 && step % 4 == 0, "moved right by " + step);
                    int dx = right.X - diagonal.X, dy = diagonal.Y - right.Y;
                    Assert.InRange(dx - dy, -1, 1);
                    // Each axis moves about 1/√2 ≈ 0.71 of a straight step, as when a diagonal
                    // step is scaled to a straight step's length; 0.6 to 0.85 allows for timing.
                    Assert.InRange((double)dy / step, 0.6, 0.85);
                    return;
                }
            }
        }

        [Fact]
        public void ABlockEndsTheRoundAndABeatenRecordIsWritten()
        {
            byte[] shot = null;
            // An empty file counts as 0, so the round beats it.
            using (var game = new GameRun(""))
            {
                game.Start();
                Assert.True(GameRun.Until(() => new FileInfo(game.HighscoreFile).Length > 0, 60), "no record written");
                Assert.True(int.Parse(File.ReadAllText(game.HighscoreFile)) > 0);
                Assert.True(GameRun.Until(() => Dimmed(shot = game.Shot()), 5), "no game-over screen");
                // A beaten record shows a line at mid-height instead of the score lines at 185 and
                // 210 seen in the second run.
                Assert.True(Text(shot, GameRun.Height / 2) > 0, "no new highscore line");
                Assert.Equal(0, Text(shot, 185));
            }
            using (var game = new GameRun("99999"))
            {
                game.Start();
                Assert.True(GameRun.Until(() => Dimmed(shot = game.Shot()), 60), "no game-over screen");
                Assert.True(Text(shot, 185) > 0 && Text(shot, 210) > 0, "no score lines");
                // 99999 is not beaten, so the file stays unchanged.
                Assert.Equal("99999", File.ReadAllText(game.HighscoreFile));
            }
        }

        [Fact]
        public void SpaceOnTheGameOverScreenStartsANewRound()
        {
            using (var game = new GameRun(null))
            {
                game.Start();
                game.Keys("keydown Right sleep 0.3 keyup Right");
                Point moved = game.Player();
                // With no file at the start, its appearance marks the end of the round.
                Assert.True(GameRun.Until(() => File.Exists(game.HighscoreFile), 60), "the round did not end");
                game.Start();
                byte[] shot = game.Shot();
                // Five pixels inside the old square's corner must not be white, as the player is
                // back in the centre.
                Assert.NotEqual(Color.White, GameRun.Pixel(shot, moved.X + 5, moved.Y + 5));
                // The central 600 × 280 area must hold no red, because new blocks begin outside
                // the window.
                Assert.Equal(0, GameRun.Count(shot, new Rectangle(100, 100, 600, 280), red));
            }
        }
    }
}
