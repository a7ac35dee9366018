namespace DuckyHunt.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Net;
    using Microsoft.WindowsCE.Forms;
    using Xunit;
    using static Play;

    /// <summary>The rules that play rests on.</summary>
    public class RuleTests
    {
        [Fact]
        public void DuckBouncesOffTheEdgesUnlessFlyingAway()
        {
            Duck duck = new Duck();
            duck.X = 209;
            duck.Y = 319;
            duck.Process(false);
            Assert.Equal(new[] { 209, 319, -1 }, new[] { duck.X, duck.Y, duck.XDir });
            Assert.Equal(-1, (int)Get(duck, "ydir"));

            duck.X = 1;
            duck.Y = 2;
            duck.Process(false);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { duck.X, duck.Y, duck.XDir });
            Assert.Equal(1, (int)Get(duck, "ydir"));

            duck.XDir = -1;
            duck.X = 1;
            duck.Process(true);
            Assert.Equal(-1, duck.X);
            Assert.Equal(-1, duck.XDir);
        }

        [Fact]
        public void HitBoxesAreCentredAndHalfOpen()
        {
            Duck duck = new Duck();
            duck.X = 100;
            duck.Y = 50;
            Assert.True(duck.Touched(90, 40, 20, 20));
            Assert.False(duck.Touched(110, 50, 20, 20));
            Assert.False(duck.Touched(100, 60, 20, 20));
            Assert.True(duck.Touched(106, 43, 15, 15));
            Assert.False(duck.Touched(92, 50, 15, 15));

            Bonus bonus = new Bonus(1);
            bonus.X = 100;
            bonus.Y = 50;
            Assert.True(bonus.Touched(109, 59, 20, 20));
            Assert.False(bonus.Touched(89, 50, 20, 20));
        }

        [Fact]
        public void ScreenIs240By320WithA30PixelMargin()
        {
            Duck duck = new Duck();
            Bonus bonus = new Bonus(1);
            Assert.False(duck.IsInScreen());
            Assert.False(bonus.IsInScreen());
            foreach (int[] at in new[] { new[] { -29, -29, 1 }, new[] { 239, 319, 1 }, new[] { -30, 0, 0 }, new[] { 0, -30, 0 }, new[] { 240, 0, 0 }, new[] { 0, 320, 0 } })
            {
                duck.X = bonus.X = at[0];
                duck.Y = bonus.Y = at[1];
                Assert.Equal(at[2] == 1, duck.IsInScreen());
                Assert.Equal(at[2] == 1, bonus.IsInScreen());
            }
        }

        [Fact]
        public void GunsSetCooldownAndShotSize()
        {
            Cursor cursor = new Cursor();
            Assert.Equal(20, cursor.ShotWidth);
            Assert.True(cursor.CanShoot());
            cursor.Visible = true;
            Assert.False(cursor.CanShoot());
            Set(cursor, "lastShoot", Environment.TickCount - 500);
            Assert.True(cursor.CanShoot());

            cursor.SetGun(Cursor.Gun.FastAndShort);
            Assert.Equal(new[] { 100, 15, 15 }, new[] { (int)Get(cursor, "cooldown"), cursor.ShotWidth, cursor.ShotHeight });
            cursor.SetGun(Cursor.Gun.SlowAndBig);
            Assert.Equal(new[] { 800, 30, 30 }, new[] { (int)Get(cursor, "cooldown"), cursor.ShotWidth, cursor.ShotHeight });
        }

        [Fact]
        public void EachBonusAppliesItsEffect()
        {
            using (Form1 form = new Form1())
            {
                Game game = (Game)Get(form, "game");
                List<Duck> ducks = (List<Duck>)Get(game, "ducks");
                Cursor cursor = (Cursor)Get(game, "cursor");
                string[] messages = { "fast & short gun", "medium gun", "slow & big gun", "1 up", "+2 sec", "1 dead duck", "slow motion" };
                int[] widths = { 15, 20, 30 };
                for (int id = 1; id <= 7; id++)
                {
                    game.Init();
                    ducks[0].XSpeed = 4;
                    ducks[0].YSpeed = 6;
                    int time = (int)Get(game, "time");
                    Call(game, "ApplyBonus", id);

                    Assert.Equal(messages[id - 1], (string)Get(game, "bonusMsg"));
                    if (id <= 3)
                    {
                        Assert.Equal(widths[id - 1], cursor.ShotWidth);
                    }
                    Assert.Equal(id == 4 ? 11 : 10, (int)Get(game, "duckHeads"));
                    Assert.Equal(id == 5 ? time + 2000 : time, (int)Get(game, "time"));
                    Assert.Equal(id == 6 ? 0 : 1, ducks.Count);
                    if (id != 6)
                    {
                        Assert.Equal(id == 7 ? new[] { 2, 3 } : new[] { 4, 6 }, new[] { ducks[0].XSpeed, ducks[0].YSpeed });
                    }
                }
            }
        }

        [Fact]
        public void LevelsAddADuckEveryFiveAndSpeedEverySevenWithABonusAboutOneRoundInThree()
        {
            using (Form1 form = new Form1())
            {
                Game game = (Game)Get(form, "game");
                List<Duck> ducks = (List<Duck>)Get(game, "ducks");
                game.Init(4);
                Assert.Single(ducks);
                game.Init(5);
                Assert.Equal(2, ducks.Count);
                game.Init(14);
                Assert.Equal(3, ducks.Count);
                Assert.All(ducks, d => Assert.InRange(d.XSpeed, 3, 4));
                Assert.All(ducks, d => Assert.InRange(d.YSpeed, 4, 5));
                Assert.InRange(Environment.TickCount - (int)Get(game, "time"), 0, 1000);

                int bonuses = 0;
                for (int i = 0; i < 600; i++)
                {
                    game.Init(1);
                    Bonus bonus = (Bonus)Get(game, "bonus");
                    if (bonus != null)
                    {
                        bonuses++;
                        Assert.InRange(bonus.Id, 1, 7);
                        Assert.InRange(bonus.Y, 50, 249);
                    }
                }
                Assert.InRange(bonuses, 140, 260);
            }
        }

        [Fact]
        public void EscapedDucksCostALifeEachAndTheGameGoesOnWhileLivesRemain()
        {
            Play.Run(
                (f, g) =>
                {
                    g.Init(5);
                    ((List<Duck>)Get(g, "ducks")).ForEach(d => d.X = -100);
                    Set(g, "duckHeads", 3);
                    Set(g, "status", "FlyAway");
                    return true;
                },
                (f, g) => Status(g) == "RoundOver",
                (f, g) =>
                {
                    Assert.Equal(1, (int)Get(g, "duckHeads"));
                    Assert.Empty((List<Duck>)Get(g, "ducks"));
                    return true;
                });
        }

        [Fact]
        public void BitmapsAreCachedByPathUntilRemoved()
        {
            BitmapManager manager = new BitmapManager();
            string path = Game.GetCurrentDirectoryPath() + "/bg.jpg";
            Bitmap first = manager.GetBitmap(path);
            Assert.Same(first, manager.GetBitmap(path, true));
            manager.RemoveBitmap(path);
            Assert.NotSame(first, manager.GetBitmap(path));

            // A picture that could not be fetched is asked for again.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
            Assert.Null(manager.GetBitmap("http://scores.example/duckyhunt/"));
            Assert.Null(manager.GetBitmap("http://scores.example/duckyhunt/"));
        }

        [Fact]
        public void TransparentArtKeysOutItsCornerColour()
        {
            BitmapManager manager = new BitmapManager();
            string path = Game.GetCurrentDirectoryPath() + "/duck1.png";
            Color duck = new Bitmap(path).GetPixel(15, 15);
            Assert.Equal(Color.Gray.ToArgb(), manager.GetBitmap(path, true).GetPixel(0, 0).ToArgb());

            using (Bitmap canvas = new Bitmap(60, 60))
            using (Graphics graphics = Graphics.FromImage(canvas))
            {
                graphics.Clear(Color.White);
                manager.Draw(graphics, path, 30, 30, true);
                Assert.Equal(duck, canvas.GetPixel(30, 30));
                Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(16, 16).ToArgb());
            }
        }

        [Fact]
        public void TextIsDrawnRotatedToReadBottomToTop()
        {
            Bitmap text = new BitmapManager().GetBitmapString("lvl 1");
            Assert.Equal(new Size(50, 200), text.Size);
            List<Point> lit = new List<Point>();
            for (int x = 0; x < 50; x++)
            {
                for (int y = 0; y < 200; y++)
                {
                    if (text.GetPixel(x, y).GetBrightness() > 0.9)
                    {
                        lit.Add(new Point(x, y));
                    }
                }
            }
            Assert.NotEmpty(lit);
            Assert.All(lit, p => Assert.True(p.X < 25 && p.Y > 140, p.ToString()));
        }

        [Fact]
        public void NameBoxShowsTheSoftKeyboardWhileFocusedAndAbcTogglesIt()
        {
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 9);
            using (Form2 dialog = new Form2())
            {
                InputPanel panel = (InputPanel)Get(dialog, "inputPanel1");
                Call(dialog, "textBox1_GotFocus", dialog, EventArgs.Empty);
                Assert.True(panel.Enabled);
                Call(dialog, "textBox1_LostFocus", dialog, EventArgs.Empty);
                Assert.False(panel.Enabled);
                Call(dialog, "button3_Click", dialog, EventArgs.Empty);
                Assert.True(panel.Enabled);
                Call(dialog, "button3_Click", dialog, EventArgs.Empty);
                Assert.False(panel.Enabled);
            }
        }
    }
}
