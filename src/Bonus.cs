/*
 * A bonus item that moves left by XSpeed pixels on each Process call, starting at x = 250, just
 * right of a 240-pixel-wide screen. It is drawn centered from bonus{id}.png with its corner colour
 * made transparent.
 */
namespace DuckyHunt
{
    using System.Drawing;

    class Bonus
    {
        private int x = 250;
        private int y;
        private int xspeed = 1;
        private int id;

        

        public int XSpeed
        {
            get
            {
                return this.xspeed;
            }
            set
            {
                this.xspeed = value;
            }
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


        public int Id
        {
            get
            {
                return id;
            }
        }

        public Bonus(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// True while the 30-pixel box starting at (x, y) overlaps the 240x320 screen. With x = 250
        /// this stays false until x drops below 240.
        /// </summary>
        public bool IsInScreen()
        {
            if ((x + 30 > 0) && (x < 240) && (y + 30 > 0) && (y < 320))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hit test of a point against a box of the given size centered on the bonus. With width
        /// 20, a hit needs x from this.x - 10 up to but not including this.x + 10.
        /// </summary>
        public bool Touched(int x, int y, int width, int height)
        {
            int sizex = width / 2;
            int sizey = height / 2;
            if ((x >= this.x - sizex) && (x < this.x + sizex)
                && (y >= this.y - sizey) && (y < this.y + sizey))
            {
                return true;
            }
            return false;
        }

        public void Draw(Graphics graphics)
        {
            BitmapManager.Instance.Draw(graphics, Game.GetCurrentDirectoryPath()+"/bonus" + id + ".png", x, y, true);
        }

        public void Process()
        {
            // A positive XSpeed moves the bonus left; a negative one moves it right.
            x += xspeed * -1;
        }
    }
}
