/*
 * Runs a duck-shooting game as a frame loop and status machine drawn on a Windows Forms picture
 * box. Run ticks about every 30 ms: it moves ducks and the bonus, ends the round on timeout, sends
 * the remaining ducks away, and subtracts escaped ducks from the duck heads. Mouse clicks, handled
 * between ticks through Application.DoEvents, fire shots, remove hit ducks, collect the bonus, or
 * move between rounds and game over. The paint handler draws everything from the same shared
 * fields. Init must run before any click or paint, because only it creates the cursor, shot sound
 * and background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DuckyHunt
{
    class Game
    {
        enum Status { Playing, GameOver, NextRound, RoundOver, FlyAway, SendingScore};

        /// <summary>
        /// Round length in milliseconds, compared against TickCount elapsed since time.
        /// </summary>
        private const int roundTime = 10000;

        /// <summary>
        /// Background scroll step per paint, either +1 or -1, flipped at the edges in
        /// pb_OnPaintScene.
        /// </summary>
        private int yBgDir = 1;

        /// <summary>
        /// Starting at RoundOver means the first click moves to NextRound, so the first round is
        /// level 1.
        /// </summary>
        private Status status = Status.RoundOver;

        private List<Duck> ducks = new List<Duck>();
        private int level;

        private Brush brush = new SolidBrush(Color.Red);
        
        private PictureBox pb;
        private Bitmap bg;
        /// <summary>
        /// Top row of the visible bg region, bouncing between 0 and bg.Height - 320.
        /// </summary>
        private int yBg;
        /// <summary>
        /// Path of the status image drawn outside play; empty means none is drawn.
        /// </summary>
        private string msg = string.Empty;

        private Random r = new Random();
        private Cursor cursor;
        private Bonus bonus;
        private string bonusMsg = string.Empty;
        /// <summary>
        /// TickCount when bonusMsg was set; paint clears the message once 2000 ms have passed.
        /// </summary>
        private int bonusMsgTime;
        /// <summary>
        /// Lives: 10 at the start of a game, plus one from a bonus, minus one per escaped duck.
        /// </summary>
        private int duckHeads = 10;

        /// <summary>
        /// TickCount at round start; elapsed time is TickCount - time, so raising it lengthens the
        /// round.
        /// </summary>
        private int time;
        /// <summary>
        /// Cleared by Exit so Run stops after the current frame.
        /// </summary>
        private bool loop = true;
        private Sound shot;

        private Form1 frm1;

        public Game(PictureBox pb, Form1 frm1)
        {
            this.pb = pb;
            // Run calls pb.Invalidate each tick, so this handler redraws the whole scene once per
            // frame.
            this.pb.OnPaintScene += new PictureBox.PaintSceneHandler(pb_OnPaintScene);
            this.pb.MouseDown += new MouseEventHandler(pb_MouseDown);
            this.pb.MouseUp += new MouseEventHandler(pb_MouseUp);

            this.frm1 = frm1;
        }

        void pb_MouseUp(object sender, MouseEventArgs e)
        {
            // The shot mark is shown only while the button is held.
            cursor.Visible = false;
        }

        void pb_MouseDown(object sender, MouseEventArgs e)
        {
            // A click that Cursor refuses neither fires nor changes status.
            if (cursor.CanShoot())
            {
                shot.Play();

                cursor.X = e.X;
                cursor.Y = e.Y;
                cursor.Visible = true;

                switch (status)
                {
                    case Status.RoundOver:
                        status = Status.NextRound;
                        break;

                    case Status.Playing:
                        // The index advances only when no duck is removed, because Remove shifts
                        // later ducks down; one shot can remove several overlapping ducks.
                        for (int i = 0; i < ducks.Count; )
                        {
                            Duck d = ducks[i];

                            if (d.Touched(cursor.X, cursor.Y, cursor.ShotWidth, cursor.ShotHeight))
                            {
                                ducks.Remove(d);
                            }
                            else
                            {
                                i++;
                            }
                        }
                        if (bonus != null && bonus.Touched(cursor.X, cursor.Y, cursor.ShotWidth, cursor.ShotHeight))
                        {
                            ApplyBonus(bonus.Id);
                            bonus = null;
                        }
                        break;

                    case Status.GameOver:
                        // A click at y 160 or lower restarts at level 0 with 10 heads; a click
                        // above it leads to the score dialog on the next tick.
                        if (cursor.Y >= 160)
                        {
                            Init();
                            status = Status.Playing;
                        }
                        else
                        {
                            status = Status.SendingScore;
                        }
                        break;
                }
            }
        }

        private void pb_OnPaintScene(object sender, Graphics graphics, int width, int height)
        {
            this.yBg += this.yBgDir;
            
            // Exact equality works because yBg moves one pixel at a time; with a 400-pixel-high bg
            // it runs 0 to 80 and back.
            if (yBg == 0 || yBg == bg.Height - 320)
            {
                yBgDir = -yBgDir;
            }
            graphics.DrawImage(this.bg, new Rectangle(0, 0, width, height), new Rectangle(0, yBg, width, height), GraphicsUnit.Pixel);

            if (status == Status.Playing || status == Status.FlyAway)
            {
                int remainingTime = roundTime - (Environment.TickCount - time);
                // The bar shrinks from the top as time runs out. With 7500 ms left, elapsedHeight =
                // 0.25 * 310 = 77.5, so the bar starts at y 82 and is 233 pixels tall.
                float elapsedHeight = (1 - (remainingTime / (float)roundTime)) * 310;

                graphics.FillRectangle(brush, 5, 5 + (int)elapsedHeight, 5, 310 - (int)elapsedHeight);

                foreach (Duck d in ducks)
                {
                    d.Draw(graphics, width, height);
                }

                if (bonus != null)
                {
                    bonus.Draw(graphics);
                }

                if (bonusMsg != string.Empty)
                {
                    BitmapManager.Instance.DrawString(graphics, bonusMsg, 120, 160);

                    // The check runs only during paint, so the message lasts until the first
                    // repaint after 2000 ms.
                    if (Environment.TickCount - bonusMsgTime > 2000)
                    {
                        bonusMsg = string.Empty;
                    }
                }
            }
            else if (msg != string.Empty)
            {
                BitmapManager.Instance.Draw(graphics, msg, 120, 160);
            }

            // One icon per remaining head, 20 pixels apart from y 10; ten heads end at y 190, and
            // zero or fewer draw none.
            for (int i = 0; i < duckHeads; i++)
            {
                BitmapManager.Instance.Draw(graphics, GetCurrentDirectoryPath() + "/duckhead.png", 228, 10 + (20 * i), true);
            }

            if (level > 0)
            {
                BitmapManager.Instance.DrawString(graphics, "lvl " + level, 240, 210);
            }

            cursor.Draw(graphics, width, height);
        }

        /// <summary>
        /// Ids come from Init as 1 to 7; any other id changes nothing but still restarts
        /// bonusMsgTime.
        /// </summary>
        private void ApplyBonus(int id)
        {
            switch (id)
            {
                case 1:
                    this.cursor.SetGun(Cursor.Gun.FastAndShort);
                    bonusMsg = "fast & short gun";
                    break;

                case 2:
                    cursor.SetGun(Cursor.Gun.Medium);
                    bonusMsg = "medium gun";
                    break;

                case 3:
                    cursor.SetGun(Cursor.Gun.SlowAndBig);
                    bonusMsg = "slow & big gun";
                    break;

                case 4: duckHeads++;
                    bonusMsg = "1 up";
                    break;

                // Moving the start time forward gives 2 more seconds before CheckTimeLeft ends the
                // round.
                case 5: this.time += 2000;
                    bonusMsg = "+2 sec";
                    break;

                case 6: if (ducks.Count > 0)
                    {
                        // If this removes the last duck, the next tick's CheckTimeLeft ends the
                        // round.
                        ducks.RemoveAt(0);
                    }
                    bonusMsg = "1 dead duck";
                    break;

                case 7: foreach (Duck duck in ducks)
                    {
                        duck.XSpeed /= 2;
                        duck.YSpeed /= 2;
                    }
                    bonusMsg = "slow motion";
                    break;

            }

            this.bonusMsgTime = Environment.TickCount;
        }

        /// <summary>
        /// Loads the sound, cursor and background once and keeps them across restarts, then resets
        /// the heads and starts level 0. It does not set status; the caller does.
        /// </summary>
        public void Init()
        {
            if (shot == null)
            {
                shot = new Sound(GetCurrentDirectoryPath() + "/shot.wav");
            }
            if (cursor == null)
            {
                cursor = new Cursor();
            }
            if (bg == null)
            {
                bg = new Bitmap(GetCurrentDirectoryPath() + "/bg.jpg");
            }

            this.duckHeads = 10;

            Init(0);
        }

        public void Init(int level)
        {
            this.level = level;
            // The round holds only its own ducks, not those Init() built before the first round.
            this.ducks.Clear();

            // The count grows by one every 5 levels: level 4 gives 1 duck, level 5 gives 2.
            int duckCount = (level / 5) + 1 + r.Next(0, 1);

            this.bonusMsg = string.Empty;

            for (int i = 0; i < duckCount; i++)
            {
                Duck duck = new Duck();
                duck.Y = r.Next(0, 320);
                // r.Next(0, 2) adds 0 or 1, so at level 14 XSpeed is 3 or 4 and YSpeed is 4 or 5.
                duck.XSpeed = (level / 7) + 1 +  r.Next(0, 2);
                duck.YSpeed = (level / 7) + 2 +  r.Next(0, 2);
                ducks.Add(duck);
            }

            // r.Next(0, 3) returns 0, 1 or 2, so about one round in three has a bonus; otherwise
            // the previous bonus is dropped.
            if (r.Next(0, 3) == 2)
            {
                // The upper bound is exclusive, giving ids 1 to 7 to match ApplyBonus.
                int id = r.Next(1, 8);
                this.bonus = new Bonus(id);
                bonus.Y = r.Next(50, 250);
            }
            else
            {
                this.bonus = null;
            }

            // The round clock starts once the ducks are created.
            this.time = Environment.TickCount;
        }

        private void CheckTimeLeft()
        {
            // Shooting every duck ends the round before the timeout.
            if (ducks.Count == 0)
            {
                status = Status.RoundOver;
                return;
            }

            if (Environment.TickCount - time > roundTime)
            {
                foreach (Duck d in ducks)
                {
                    d.XDir = -1;
                }
                status = Status.FlyAway;
            }
        }

        public void Run()
        {
            while (loop)
            {
                int tick = Environment.TickCount;

                switch (status)
                {
                    case Status.FlyAway:
                        // Waits until no duck reports IsInScreen, then counts each remaining duck
                        // as escaped: with 7 heads and 2 ducks it drops to 5 and goes to
                        // RoundOver; with 1 head it drops to -1 and goes to GameOver.
                        bool outside = true;
                        MoveDucks(true);
                        foreach (Duck d in ducks)
                        {
                            if (d.IsInScreen())
                            {
                                outside = false;
                            }
                        }
                        if (outside)
                        {
                            duckHeads -= ducks.Count;
                            ducks.Clear();

                            if (duckHeads <= 0)
                            {
                                status = Status.GameOver;
                            }
                            else
                            {
                                status = Status.RoundOver;
                            }
                        }
                        break;

                    // Only the message is set here; leaving GameOver happens in pb_MouseDown.
                    case Status.GameOver:
                        msg = GetCurrentDirectoryPath() + "/gameover.jpg";
                        break;

                    case Status.Playing:
                        msg = string.Empty;
                        // CheckTimeLeft may change status, but the ducks still move normally on
                        // this tick.
                        CheckTimeLeft();
                        MoveDucks(false);
                        break;

                    case Status.RoundOver:
                        msg = GetCurrentDirectoryPath() + "/nextround.jpg";
                        break;

                    case Status.NextRound:
                        msg = string.Empty;
                        Init(level + 1);
                        status = Status.Playing;
                        break;

                    case Status.SendingScore:
                        // ShowScore blocks on a modal dialog, pausing the loop; afterwards another
                        // click is needed to leave GameOver.
                        ShowScore();
                        status = Status.GameOver;
                        break;
                }

                // Invalidate queues a repaint, and DoEvents runs it together with pending mouse
                // events before the frame is paced.
                pb.Invalidate();
                Application.DoEvents();

                int frameTime = Environment.TickCount - tick;
                // Pads each frame to about 30 ms; longer frames are not made up.
                if (frameTime < 30)
                {
                    System.Threading.Thread.Sleep(30 - frameTime);
                }
            }
        }

        private void MoveDucks(bool flyAway)
        {
            foreach (Duck d in ducks)
            {
                d.Process(flyAway);
            }
            if (bonus != null)
            {
                bonus.Process();
                // The bonus shifts opposite to the change in yBg, which is the direction the
                // background appears to move on screen.
                bonus.Y -= yBgDir;
            }
        }

        public void Exit()
        {
            loop = false;
        }

        private void ShowScore()
        {
            Form2 frm2 = new Form2();
            // The score is the level reached.
            frm2.Score = level;
            frm2.ShowDialog();

            frm1.Show();
        }

        public static string GetCurrentDirectoryPath()
        {
            // Assets are loaded from the directory of the executing assembly's CodeBase, a file URI.
            return System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
        }
    }
}
