namespace DuckyHunt
{
    using System.Media;

    /// <summary>
    /// A wave file loaded once; Play starts it and returns without waiting for it to end.
    /// </summary>
    class Sound
    {
        private SoundPlayer player;

        public Sound(string path)
        {
            this.player = new SoundPlayer(path);
            this.player.Load();
        }

        public void Play()
        {
            this.player.Play();
        }
    }
}
