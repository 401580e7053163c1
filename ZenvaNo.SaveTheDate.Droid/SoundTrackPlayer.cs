/*
 * Plays MP3 assets from the "songs" folder with one static MediaPlayer shared by all instances.
 * When a track ends, it picks the next playlist entry of the same kind: names containing "lullaby"
 * lead to the next lullaby, and any other name leads to the next "white noise" entry, wrapping
 * around the list. The caller's handler is attached to Completion beside this, so it hears each
 * track end. Names map to files by swapping spaces for underscores, and GetSongList maps them
 * back.
 */
using Android.Content;
using Android.Content.Res;
using Android.Media;
using System.Collections.Generic;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;

[assembly: Dependency(typeof(SoundTrackPlayer))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class SoundTrackPlayer : ISoundTrackPlayer
    {
        #region Constructors

        public SoundTrackPlayer()
        {
        }

        #endregion

        #region Fields

        private static MediaPlayer player;
        /// <summary>
        /// Read from Forms.Context when the type is first initialised, so that context must already
        /// be an Activity by then.
        /// </summary>
        private static AssetManager am = ((Android.App.Activity)Xamarin.Forms.Forms.Context).Assets;
        private List<string> SongList = new List<string>();
        private System.EventHandler songFinished;
        private System.EventHandler nextSongEvent;
        private bool isLullaby = false;
        #endregion

        #region Methods

        public void PlaySong(string song, List<string> playlist, System.EventHandler ev)
        {
            // If song is not in the playlist, IndexOf returns -1 and the next-track search starts
            // at entry 0.
            var index = playlist.IndexOf(song);
            AssetFileDescriptor afd = GetFileDescriptor(song);
            if (player == null)
                player = new MediaPlayer();

            if(song != string.Empty)
            {
                if (song.Contains("lullaby"))
                {
                    isLullaby = true;
                }
                else
                {
                    isLullaby = false;
                }
            }
            // The previous call's handlers are removed by their stored references, so repeated
            // PlaySong calls do not stack handlers.
            player.Completion -= songFinished;
            player.Completion -= nextSongEvent;
            songFinished = (s, e) =>
            {
                    // Example: with ["a lullaby", "rain white noise", "b lullaby"] and entry 0
                    // playing, index 1 is skipped because it has no "lullaby" and entry 2 plays;
                    // after that the index wraps to 0.
                    index++;
                    if (index == playlist.Count)
                        index = 0;

                    if (isLullaby)
                    {
                        while (!playlist[index].Contains("lullaby"))
                        {
                            index++;
                            if (index == playlist.Count)
                                index = 0;
                        }
                    }
                    else
                    {
                        while (!playlist[index].Contains("white noise"))
                        {
                            index++;
                            if (index == playlist.Count)
                                index = 0;
                        }
                    }
                    AssetFileDescriptor newSong = GetFileDescriptor(playlist[index]);
                    // MediaPlayer must be reset before it takes a new data source and prepared
                    // before Start.
                    player.Reset();
                    player.SetDataSource(newSong.FileDescriptor, newSong.StartOffset, newSong.Length);
                    newSong.Close();
                    player.Prepare();
                    player.Start();
            };
                

            nextSongEvent = ev;
            player.Reset();
            player.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
            afd.Close();
            player.Completion += songFinished;
            player.Completion += nextSongEvent;
            player.Prepare();
            player.Start();
            
        }

        AssetFileDescriptor GetFileDescriptor(string song)
        {
            // "white noise" maps to "songs/white_noise.mp3".
            string filePath = "songs/" + song + ".mp3";
            filePath = filePath.Replace(' ', '_');
            return am.OpenFd(filePath);
        }

        public void PauseSong()
        {
            // Pause and resume do nothing before the first song has been played.
            if (player != null)
            {
                player.Pause();
            }
        }

        public void ResumeSong()
        {
            if (player != null)
            {
                player.Start();
            }
        }

        public void ReleaseMediaPlayer()
        {
            if (player != null)
            {
                // A released player can't be used again; the next song makes a new one.
                player.Release();
                player = null;
            }
        }

        public void StopSong()
        {
            if (player != null)
            {
                player.Stop();
                // Detaching both handlers means no later completion advances the playlist or
                // notifies the caller.
                player.Completion -= songFinished;
                player.Completion -= nextSongEvent;
                
            }
        }

        void LoadSongAssets()
        {
            string[] songs = am.List("songs");
            foreach (string song in songs)
            {
                // Drops the last four characters, the ".mp3" extension, and restores the spaces:
                // "white_noise.mp3" becomes "white noise".
                var name = song.Remove(song.Length - 4);
                SongList.Add(name.Replace('_', ' '));
            }
        }

        public List<string> GetSongList()
        {
            // The assets are listed once; later calls return the same list.
            if (SongList.Count == 0)
                LoadSongAssets();
            return SongList;
        }

        #endregion
    }
}
