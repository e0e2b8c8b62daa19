using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Diplomatie
{
    /// <summary>
    /// Plays the background track of D.backGround in a loop. Volumes come as the option steps 0
    /// to 10: the music step sets the track, the sound step the master volume of all sounds.
    /// </summary>
    class SoundManager
    {
        private SoundEffect[] music;
        private SoundEffectInstance playing;
        private int musicNum = -1;
        private float musicVolume = 0.5f;
        private int musicNb = 6;

        public SoundManager()
        {
            music = new SoundEffect[musicNb];
        }

        /// <summary>
        /// The tracks are WAV files copied beside the built content and read at run time.
        /// </summary>
        internal void load(ContentManager content)
        {
            for (int i = 0; i < musicNb; i++)
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(content.RootDirectory, "music", "town" + i + ".wav")))
                {
                    music[i] = SoundEffect.FromStream(stream);
                }
            }
        }

        /// <summary>
        /// Starts track num in a loop; the track already playing goes on untouched.
        /// </summary>
        internal void setMusic(int num)
        {
            if (num == musicNum && playing != null)
                return;
            if (playing != null)
            {
                playing.Stop();
                playing.Dispose();
            }
            playing = music[num].CreateInstance();
            playing.IsLooped = true;
            playing.Volume = musicVolume;
            playing.Play();
            musicNum = num;
        }

        internal void setMusicVolume(int val)
        {
            musicVolume = val / 10f;
            if (playing != null)
                playing.Volume = musicVolume;
        }

        internal void setSoundVolume(int val)
        {
            SoundEffect.MasterVolume = val / 10f;
        }

        internal void pauseMusic()
        {
            if (playing != null)
                playing.Pause();
        }

        internal void resumeMusic()
        {
            if (playing != null)
                playing.Resume();
        }
    }
}
