using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace Evade.Tests
{
    /// <summary>
    /// The built game in a temporary working directory on the X display in DISPLAY, played with
    /// xdotool and seen with ImageMagick's import.
    /// </summary>
    sealed class GameRun : IDisposable
    {
        public const int Width = 800, Height = 480;
        // A pixel of the player at the start, above the text drawn from the centre down.
        public static readonly Point Probe = new Point(Width / 2, Height / 2 - 4);
        public readonly string Dir = Directory.CreateTempSubdirectory("evade").FullName;
        public readonly Process Process;
        string window;

        /// <param name="highscore">What highscore.txt holds, or null for no file.</param>
        public GameRun(string highscore)
        {
            if (highscore != null)
            {
                File.WriteAllText(HighscoreFile, highscore);
            }
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Evade.dll"));
            info.WorkingDirectory = Dir;
            info.RedirectStandardOutput = true;
            Process = Process.Start(info);
        }

        public string HighscoreFile
        {
            get { return Path.Combine(Dir, "highscore.txt"); }
        }

        public string Window
        {
            get { return window ??= Run("timeout", "30 xdotool search --sync --onlyvisible --pid " + Process.Id).Split('\n')[0]; }
        }

        /// <summary>
        /// Focuses the window and hands the keys to xdotool, e.g. "keydown Up sleep 0.3 keyup Up".
        /// </summary>
        public void Keys(string keys)
        {
            Run("xdotool", "windowfocus " + Window + " " + keys);
        }

        /// <summary>
        /// Presses space until the player, dimmed on the intro and game-over screens, is white in
        /// the centre.
        /// </summary>
        public void Start()
        {
            Assert.True(Until(() =>
            {
                Keys("keydown space sleep 0.2 keyup space");
                return Pixel(Shot(), Probe.X, Probe.Y) == Color.White;
            }, 10), "no round started");
        }

        /// <summary>
        /// The window's pixels, RGB, row by row.
        /// </summary>
        public byte[] Shot()
        {
            string file = Path.Combine(Dir, "shot.rgb");
            Run("import", "-window " + Window + " -depth 8 rgb:" + file);
            return File.ReadAllBytes(file);
        }

        public static Color Pixel(byte[] shot, int x, int y)
        {
            int i = (y * Width + x) * 3;
            return new Color(shot[i], shot[i + 1], shot[i + 2]);
        }

        public static int Count(byte[] shot, Rectangle area, Func<Color, bool> test)
        {
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    count += test(Pixel(shot, x, y)) ? 1 : 0;
                }
            }
            return count;
        }

        /// <summary>
        /// The top left corner of the player's white square, looked for below the score.
        /// </summary>
        public Point Player()
        {
            byte[] shot = Shot();
            int i = 60 * Width;
            while (Pixel(shot, i % Width, i / Width) != Color.White)
            {
                i++;
            }
            return new Point(i % Width, i / Width);
        }

        public static bool Until(Func<bool> condition, double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public static string Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments);
            info.RedirectStandardOutput = true;
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill(true);
            }
            Process.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }
}
