using SelfUI.Enums;
using SelfUI.Handlers;
using System;
using System.IO;
using System.Media;

namespace SelfUI.Utilities
{
    public static class Player
    {
        /// <summary>
        /// Plays Resources/Sounds/{language}/{type}.wav beside the exe without waiting for it. A
        /// missing or unplayable file is logged.
        /// </summary>
        public static void Play(SOUND_TYPE type, string language = "TR")
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Sounds", language, $"{type}.wav");
                new SoundPlayer(path).Play();
            }
            catch (Exception ex)
            {
                LogHandler.Log($"An error occurred in Player.Play: {ex.Message}", true);
            }
        }
    }
}
