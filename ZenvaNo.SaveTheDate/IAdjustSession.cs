/*
 * Declares an Adjust tracking session with pause and resume hooks and a way to fire named events.
 */
namespace ZenvaNo.SaveTheDate
{
    public enum AdjustEventName
    {
        /// <summary>
        /// Each event name carries an AdjustId attribute holding its token string.
        /// </summary>
        [AdjustId("ADJUST_EVENT_TOKEN_CREATE_PROFILE")]
        CreateProfile,
        [AdjustId("ADJUST_EVENT_TOKEN_SAVE_PROFILE")]
        SaveProfile,
        [AdjustId("ADJUST_EVENT_TOKEN_SELECT_PROFILE_AGE")]
        SelectProfileAge
    }

    public interface IAdjustSession
    {
        void OnPause();
        void OnResume();
        void FireEvent(AdjustEventName name);
    }
}
