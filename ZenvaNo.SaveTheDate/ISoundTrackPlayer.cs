/*
 * Plays a song from a playlist with a song-change callback, and can pause, resume, stop and list
 * songs.
 */
using System;
using System.Collections.Generic;
namespace ZenvaNo.SaveTheDate
{
    public interface ISoundTrackPlayer
    {
        void PlaySong(string song,List<string> playlist, EventHandler ChangeSongEvent);
        void PauseSong();
        void ResumeSong();
        void StopSong();
        List<string> GetSongList();

    }

}
