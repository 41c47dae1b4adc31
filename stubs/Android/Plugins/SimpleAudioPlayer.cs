// Stand-in for the Xam.Plugin.SimpleAudioPlayer package: Load reads the sound, Play prints that it
// sounds (there is no speaker).
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);

        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer() => new Player();

        sealed class Player : ISimpleAudioPlayer
        {
            byte[] sound;

            public bool Load(Stream audioStream)
            {
                var buffer = new MemoryStream();
                audioStream.CopyTo(buffer);
                sound = buffer.ToArray();
                return true;
            }

            public void Play()
            {
                if (sound != null)
                    Console.WriteLine($"[sound] {sound.Length} bytes");
            }
        }
    }
}
