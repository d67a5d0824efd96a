// Stand-in for the Master Audio add-on (DarkTonic.MasterAudio), a plain stand-in: no sound device, it keeps the volumes and prints what would be heard.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>
        /// Setting these volumes here only decides whether later lines print as muted; in Master
        /// Audio they change how loud sounds and playlists actually play.
        /// </summary>
        public static float PlaylistMasterVolume = 1f;
        public static float MasterVolumeLevel = 1f;

        static void Say(string line, float volume) { Console.WriteLine(volume > 0 ? line : line + " (muted)"); }

        public static void PlaySound(string sType) { Say("[sound] " + sType, MasterVolumeLevel); }

        public static void PlaySound3DAtVector3AndForget(string sType, Vector3 position)
        {
            Say("[sound] " + sType + " at (" + position.x + ", " + position.y + ", " + position.z + ")", MasterVolumeLevel);
        }

        public static void StopAllOfSound(string sType) { Console.WriteLine("[sound stop] " + sType); }

        public static void StartPlaylist(string controllerName, string playlistName)
        {
            Say("[playlist] " + controllerName + ": " + playlistName, PlaylistMasterVolume);
        }

        public static void StopAllPlaylists() { Console.WriteLine("[playlist stop] all"); }

        public static void HostReset() { PlaylistMasterVolume = 1f; MasterVolumeLevel = 1f; }
    }
}
