/*
 * Moves a duck by its speed times direction on each Process call, bouncing it inside the play area
 * unless it is flying away, and cycles a three-frame wing animation. Draw picks one of six images:
 * frames 4 to 6 while moving down (ydir 1) and 1 to 3 otherwise.
 */
namespace DuckyHunt
{
    using System.Drawing;

    class Duck
    {
        /// <summary>
        /// The duck starts right of the 240-pixel screen. The first Process without flyAway moves
        /// it to 252 with xdir 1, and the bounce then sets x = 209 and xdir = -1.
        /// </summary>
        private int x = 250;
        private int y;
        private int xspeed = 2;
        private int yspeed = 3;
        private int xdir = 1;
        private int ydir = 1;

        private int iBitmap = 1;
        private int cpt = 0;
        
        public int XDir
        {
            get
            {
                return this.xdir;
            }
            set
            {
                this.xdir = value;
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

        public int YSpeed
        {
            get
            {
                return this.yspeed;
            }
            set
            {
                this.yspeed = value;
            }
        }

        /// <summary>
        /// Same centered box test as the bonus: a hit needs the point within half the width and
        /// height of (x, y), with the lower bound included and the upper excluded.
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

        public bool IsInScreen()
        {            
            if( (x+30 > 0) && (x < 240) && (y+30>0) && (y<320))
            {
                return true;
            }
            return false;
        }

        public void Draw(Graphics graphics, int width, int height)
        {
            int frame = iBitmap;
            if (ydir == 1)
            {
                frame += 3;
            }            
            BitmapManager.Instance.Draw(graphics, Game.GetCurrentDirectoryPath()+"/duck" + frame + ".png", x, y, true);
        }

        public void Process(bool flyAway)
        {
            x += xspeed * xdir;            
            y += yspeed * ydir;

            // With flyAway set the bounds are skipped, so the duck can leave the screen.
            if (!flyAway)
            {
                // Bounces keep x within 1 to 209 and y within 1 to 319, flipping the direction and
                // placing the duck one pixel inside the edge.
                if (x <= 0)
                {
                    xdir = 1;
                    x = 1;
                }
                else if (x > 210)
                {
                    xdir = -1;
                    x = 209;
                }

                if (y <= 0)
                {
                    ydir = 1;
                    y = 1;
                }
                else if (y > 320)
                {
                    ydir = -1;
                    y = 319;
                }


            }

            // cpt runs from 0 to 14, so iBitmap holds 1, 2 and 3 for five calls each. For example,
            // cpt 7 gives iBitmap 2, which is drawn as duck5 when moving down.
            if(cpt == 15)
            {
                cpt = 0;
            }
            iBitmap = (cpt / 5) + 1;
            cpt++;
        }
    }
}
