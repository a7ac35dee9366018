[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DuckyHunt.Tests
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    /// <summary>
    /// Runs the program as Program.Main does and calls each step from a timer, inside the game's
    /// own loop, until the step returns true; after the last step the window is closed.
    /// </summary>
    static class Play
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static Form1 Run(params Func<Form1, Game, bool>[] steps)
        {
            Form1 form = new Form1();
            Game game = (Game)Get(form, "game");
            Exception error = null;
            int step = 0;
            int ticks = 0;
            Timer timer = new Timer();
            timer.Interval = 40;
            timer.Tick += delegate
            {
                try
                {
                    if (++ticks > 500)
                    {
                        throw new TimeoutException("step " + step + " never finished");
                    }
                    if (!steps[step](form, game) || ++step < steps.Length)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                timer.Stop();
                form.Close();
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return form;
        }

        /// <summary>A finger down on the game's picture box; false while the gun cools down.</summary>
        public static bool Tap(Form1 form, int x, int y)
        {
            if (!((DuckyHunt.Cursor)Get(Get(form, "game"), "cursor")).CanShoot())
            {
                return false;
            }
            Control pb = (Control)Get(form, "pictureBox1");
            typeof(Control).GetMethod("OnMouseDown", Any).Invoke(pb, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            return true;
        }

        /// <summary>The frame last drawn by the game.</summary>
        public static Bitmap Screen(Form1 form)
        {
            return (Bitmap)Get(Get(form, "pictureBox1"), "buffer");
        }

        public static string Status(Game game)
        {
            return Get(game, "status").ToString();
        }

        public static object Get(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        /// <summary>Sets a field; a string given for an enum field is parsed.</summary>
        public static void Set(object o, string name, object value)
        {
            FieldInfo field = o.GetType().GetField(name, Any);
            field.SetValue(o, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }
    }
}
