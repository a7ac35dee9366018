/*
 * Tracks the shot marker: its position, whether it shows, and a cooldown that limits how often a
 * shot may be fired. SetGun picks the cooldown and hit-box size. Setting Visible to true stamps
 * the shot time, and CanShoot compares the elapsed milliseconds with the cooldown. Draw shows the
 * explosion image only while the marker is visible.
 */
namespace DuckyHunt
{
    using System;
    using System.Drawing;

    class Cursor
    {
        private Brush brush = new SolidBrush(Color.Red);

        private int x;
        private int y;
        private bool visible;
        private int lastShoot;
        private int cooldown;
        private int shotWidth;
        private int shotHeight;

        public enum Gun
        {
            FastAndShort,
            Medium,
            SlowAndBig
        }

        /// <summary>
        /// Cooldowns are in milliseconds, matching Environment.TickCount. An unlisted Gun value
        /// leaves the previous settings in place.
        /// </summary>
        public void SetGun(Gun gun)
        {
            switch (gun)
            { 
                case Gun.FastAndShort:
                    cooldown = 100;
                    shotWidth = 15;
                    shotHeight = 15;
                    break;
                case Gun.Medium:
                    cooldown = 500;
                    shotWidth = 20;
                    shotHeight = 20;
                    break;
                case Gun.SlowAndBig:
                    cooldown = 800;
                    shotWidth = 30;
                    shotHeight = 30;
                    break;
            }            
        
        }

        /// <summary>
        /// Example with Medium: a shot marked at tick 10000 blocks shooting until tick 10500, since
        /// 10499 - 10000 = 499 is under 500.
        /// </summary>
        public bool CanShoot()
        {
            if (Environment.TickCount - lastShoot < cooldown)
            {
                return false;
            }
            return true;
        }
        

        /// <summary>
        /// Medium is the starting gun.
        /// </summary>
        public Cursor()
        {
            SetGun(Gun.Medium);
        }

        public int X
        {
            get
            {
                return this.x;
            }
            set
            {
                this.x = value;
            }
        }

        public int Y
        {
            get
            {
                return this.y;
            }
            set
            {
                this.y = value;
            }
        }

        public int ShotWidth
        {
            get
            {
                return this.shotWidth;
            }
            set
            {
                this.shotWidth = value;
            }
        }

        public int ShotHeight
        {
            get
            {
                return this.shotHeight;
            }
            set
            {
                this.shotHeight = value;
            }
        }

        /// <summary>
        /// Setting true records the shot time that CanShoot measures from; setting false leaves
        /// that time unchanged.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                visible = value;
                if (visible)
                {
                    lastShoot = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// Width and height are not used. The image is centered on (x, y) with its corner colour
        /// keyed out.
        /// </summary>
        public void Draw(Graphics graphics, int width, int height)
        {
            if (visible)
            {
                BitmapManager.Instance.Draw(graphics, Game.GetCurrentDirectoryPath() + "/boom.png", x, y, true);
            }
        }

        

    }
}
