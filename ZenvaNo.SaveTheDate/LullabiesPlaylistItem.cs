using System;
namespace ZenvaNo.SaveTheDate
{
    /// <summary>
    /// Holds a playlist item name.
    /// </summary>
    public class LullabiesPlaylistItem
    {
        private string _name;
        public string Name
        {
            get
            {
                // Reads always come upper-cased. Reading before Name is set throws.
                return _name.ToUpper();
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// The name as the player lists it, not upper-cased.
        /// </summary>
        public string SongName
        {
            get
            {
                return _name;
            }
        }
    }
}
