/*
 * A score-upload window. On opening it downloads an image into the picture box, and Send passes
 * the name and score in an HTTP GET query before closing. The caller sets Score, which is appended
 * to the title. The soft input panel follows the text box's focus or the toggle button.
 */
namespace DuckyHunt
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.WindowsCE.Forms;

    public class Form2 : System.Windows.Forms.Form
    {
        private int score;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button1;
        private TextBox textBox1;
        private Button button2;

        private System.ComponentModel.IContainer components;
        private InputPanel inputPanel1;
        private Button button3;

        public int Score
        {
            get
            {
                return this.score;
            }
            set
            {
                this.score = value;
                // Each set appends, so setting the score twice leaves both values in the title.
                this.Text += " " + score;
            }
        }

        public Form2()
        {
            InitializeComponent();
            // LoadBitmapFromNetwork reads straight from the network and bypasses the cache; this
            // line only drops any copy that GetBitmap stored earlier under the same key. If the
            // download fails, the image is null and the picture box stays empty.
            BitmapManager.Instance.RemoveBitmap("http://scores.example/duckyhunt/");
            pictureBox1.Image = BitmapManager.Instance.LoadBitmapFromNetwork("http://scores.example/duckyhunt/");
 
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Closing first is what enables the game's form again under Mono.
            Close();
            Dispose();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Nothing is sent for an empty name or a score of zero or less, but the form closes in
            // every case.
            if (textBox1.Text.Length > 0 && score > 0)
            {
                // The name is percent-escaped so spaces and symbols in it cannot break the query
                // string; the score is a plain integer.
                CallUrl("http://scores.example/duckyhunt/sendscore.php?score=" + score + "&name=" + Uri.EscapeDataString(textBox1.Text));
            }
            Close();
            Dispose();
        }

        /// <summary>
        /// Any failure, including a network error, is ignored. The response is closed without its
        /// body being read.
        /// </summary>
        private void CallUrl(string url)
        {
            try
            {
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url); 
                req.Credentials = System.Net.CredentialCache.DefaultCredentials; 
                System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse(); 
                resp.Close(); 
            }
            catch (Exception)
            {
            }
        }


        private void textBox1_GotFocus(object sender, EventArgs e)
        {
            inputPanel1.Enabled = true;
        }

        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {

        }

        private void textBox1_LostFocus(object sender, EventArgs e)
        {
            inputPanel1.Enabled = false;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Toggles the soft keyboard regardless of focus; leaving the text box hides it again.
            inputPanel1.Enabled = !inputPanel1.Enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(19, 33);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(200, 194);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(165, 233);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(54, 20);
            this.button1.TabIndex = 1;
            this.button1.Text = "Send";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(19, 3);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(141, 25);
            this.textBox1.TabIndex = 2;
            this.textBox1.LostFocus += new System.EventHandler(this.textBox1_LostFocus);
            this.textBox1.GotFocus += new System.EventHandler(this.textBox1_GotFocus);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(88, 233);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(72, 20);
            this.button2.TabIndex = 3;
            this.button2.Text = "Back";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(167, 4);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(52, 24);
            this.button3.TabIndex = 5;
            this.button3.Text = "abc";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(261, 315);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "Form2";
            this.Text = "WWW Score";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
    }
}
