namespace DuckyHunt.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;
    using static Play;

    /// <summary>One test per thing the player does, each through the running program.</summary>
    public class PlayerTests
    {
        private static Color Art(string file, int x, int y)
        {
            using (Bitmap art = new Bitmap(Game.GetCurrentDirectoryPath() + "/" + file))
            {
                return art.GetPixel(x, y);
            }
        }

        private static List<Duck> Ducks(Game game)
        {
            return (List<Duck>)Get(game, "ducks");
        }

        private static Func<Form1, Game, bool> Playing(int level)
        {
            return (f, g) =>
            {
                g.Init(level);
                Set(g, "status", "Playing");
                return true;
            };
        }

        [Fact]
        public void StartShowsBackgroundLivesAndNextRoundPicture()
        {
            int yBg = 0;
            Play.Run(
                (f, g) => (yBg = (int)Get(g, "yBg")) > 2,
                (f, g) =>
                {
                    Assert.Equal(new Size(240, 320), f.ClientSize);
                    Assert.Equal(new Size(240, 320), Screen(f).Size);
                    Assert.NotEqual(yBg, (int)Get(g, "yBg"));
                    Assert.Equal(Art("nextround.jpg", 80, 40), Screen(f).GetPixel(120, 160));
                    for (int i = 0; i < 10; i++)
                    {
                        Assert.Equal(Art("duckhead.png", 8, 8), Screen(f).GetPixel(228, 10 + (20 * i)));
                    }
                    Assert.NotEqual(Art("duckhead.png", 8, 8), Screen(f).GetPixel(228, 210));
                    return true;
                });

            // Resized to nothing, a picture box still takes a buffer.
            new DuckyHunt.PictureBox().Height = 0;
        }

        [Fact]
        public void TapBuildsTheNextLevelWithTimeBarAndLevelText()
        {
            Play.Run(
                (f, g) => Tap(f, 120, 100),
                (f, g) => Status(g) == "Playing",
                (f, g) =>
                {
                    Assert.Equal(1, (int)Get(g, "level"));
                    Assert.Single(Ducks(g));
                    Assert.Equal(Color.Red.ToArgb(), Screen(f).GetPixel(7, 100).ToArgb());
                    Assert.Contains(Enumerable.Range(260, 50), y => Screen(f).GetPixel(225, y).ToArgb() == Color.White.ToArgb());
                    Set(g, "time", Environment.TickCount - 5000);
                    return true;
                },
                (f, g) =>
                {
                    // Half the time gone: the bar starts half way down.
                    Assert.NotEqual(Color.Red.ToArgb(), Screen(f).GetPixel(7, 150).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), Screen(f).GetPixel(7, 170).ToArgb());
                    return true;
                });
        }

        [Fact]
        public void ShotOnTheLastDuckEndsTheRound()
        {
            Play.Run(
                Playing(1),
                (f, g) =>
                {
                    Ducks(g)[0].X = 100;
                    Ducks(g)[0].Y = 100;
                    Assert.True(Tap(f, 105, 95));
                    Assert.Empty(Ducks(g));
                    return true;
                },
                (f, g) => Status(g) == "RoundOver",
                (f, g) =>
                {
                    Assert.Equal(Art("boom.png", 10, 10), Screen(f).GetPixel(105, 95));
                    return (string)Get(g, "msg") != string.Empty;
                });
        }

        [Fact]
        public void ShotBonusAppliesItsEffectAndShowsItsMessage()
        {
            Play.Run(
                Playing(1),
                (f, g) =>
                {
                    Ducks(g)[0].X = 30;
                    Bonus bonus = new Bonus(4);
                    bonus.X = 200;
                    bonus.Y = 280;
                    Set(g, "bonus", bonus);
                    Assert.True(Tap(f, bonus.X, bonus.Y));
                    Assert.Null(Get(g, "bonus"));
                    Assert.Equal(11, (int)Get(g, "duckHeads"));
                    Assert.Equal("1 up", (string)Get(g, "bonusMsg"));
                    Set(g, "bonusMsgTime", Environment.TickCount - 2001);
                    return true;
                },
                (f, g) => (string)Get(g, "bonusMsg") == string.Empty);
        }

        [Fact]
        public void EscapedDucksCostTheLastLifeAndEndTheGame()
        {
            Play.Run(
                Playing(1),
                (f, g) =>
                {
                    Set(g, "duckHeads", 1);
                    Set(g, "time", Environment.TickCount - 10001);
                    return true;
                },
                (f, g) =>
                {
                    Assert.Equal("FlyAway", Status(g));
                    Assert.Equal(-1, Ducks(g)[0].XDir);
                    Ducks(g)[0].X = 0;
                    return true;
                },
                (f, g) => Status(g) == "GameOver" && ((string)Get(g, "msg")).EndsWith("/gameover.jpg"),
                (f, g) =>
                {
                    Assert.Equal(0, (int)Get(g, "duckHeads"));
                    Assert.Equal(Art("gameover.jpg", 80, 40), Screen(f).GetPixel(120, 160));
                    return true;
                });
        }

        [Fact]
        public void GameOverTapRestartsBelowAndOpensScoresAbove()
        {
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", FreePort());
            Form2 dialog = null;
            Play.Run(
                (f, g) =>
                {
                    Set(g, "level", 6);
                    Set(g, "duckHeads", 0);
                    Set(g, "status", "GameOver");
                    return Tap(f, 120, 160);
                },
                (f, g) =>
                {
                    Assert.Equal("Playing", Status(g));
                    Assert.Equal(0, (int)Get(g, "level"));
                    Assert.Equal(10, (int)Get(g, "duckHeads"));
                    Set(g, "status", "GameOver");
                    return true;
                },
                (f, g) => Tap(f, 120, 159),
                (f, g) => (dialog = Application.OpenForms.OfType<Form2>().FirstOrDefault()) != null,
                (f, g) =>
                {
                    Assert.Equal("WWW Score 0", dialog.Text);
                    // The score server is not reachable: the picture stays empty.
                    Assert.Null(((System.Windows.Forms.PictureBox)Get(dialog, "pictureBox1")).Image);
                    ((Button)Get(dialog, "button2")).PerformClick();
                    return true;
                },
                (f, g) => Status(g) == "GameOver" && f.Enabled);
        }

        [Fact]
        public void SendSubmitsLevelAndNameToTheScoreServer()
        {
            int port = FreePort();
            ProcessStartInfo start = new ProcessStartInfo("mono", "ScoreServer.exe " + port);
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process server = Process.Start(start))
            {
                try
                {
                    WaitForServer(port);
                    WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
                    List<Func<Form1, Game, bool>> steps = new List<Func<Form1, Game, bool>>();
                    steps.AddRange(Dialog(7, "Ann & Bo", "button1"));
                    steps.AddRange(Dialog(7, "", "button1"));
                    steps.AddRange(Dialog(7, "Back", "button2"));
                    steps.AddRange(Dialog(0, "Zero", "button1"));
                    steps.AddRange(Dialog(3, "Cy", "button1"));
                    Play.Run(steps.ToArray());

                    Assert.Equal("7 Ann & Bo", server.StandardOutput.ReadLine());
                    Assert.Equal("3 Cy", server.StandardOutput.ReadLine());
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        /// <summary>Game over at the level, a tap on the upper half, the name typed and a button pressed.</summary>
        private static IEnumerable<Func<Form1, Game, bool>> Dialog(int level, string name, string button)
        {
            Form2 dialog = null;
            yield return (f, g) =>
            {
                Set(g, "level", level);
                Set(g, "status", "GameOver");
                return Tap(f, 120, 50);
            };
            yield return (f, g) => (dialog = Application.OpenForms.OfType<Form2>().FirstOrDefault()) != null;
            yield return (f, g) =>
            {
                Assert.Equal("WWW Score " + level, dialog.Text);
                Assert.NotNull(((System.Windows.Forms.PictureBox)Get(dialog, "pictureBox1")).Image);
                ((TextBox)Get(dialog, "textBox1")).Text = name;
                ((Button)Get(dialog, button)).PerformClick();
                return true;
            };
            yield return (f, g) => Status(g) == "GameOver" && f.Enabled;
        }

        [Fact]
        public void ClosingTheWindowStopsTheLoopAndEndsTheRun()
        {
            Game game = null;
            Form1 form = Play.Run((f, g) => (int)Get(game = g, "yBg") > 2);

            Assert.True(form.IsDisposed);
            Assert.False((bool)Get(game, "loop"));
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForServer(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
