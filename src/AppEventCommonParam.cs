/// <summary>
/// Holds the common analytics parameters; each name is sent as the parameter's key.
/// </summary>
public class AppEventCommonParam
{
    public enum ParamType
    {
        PLATFORM,
        PLAYER_ID,
        PLAYER_TOTAL_PLAY_COUNT,
        PLAYER_TOTAL_REWARD_AD_COUNT,
        PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
        PLAYER_JEWEL_BALANCE_AFTER_EVENT,
        PLAYER_DAYS_SINCE_INSTALL,
        DID_PLAYER_EVER_WATCH_REWARD_AD,
        DID_PLAYER_EVER_PAY,
        IS_FIRST_SESSION,
        SESSION_COUNT_PLAY,
        NEEDED_JEWELS_FOR_WHAT,
        WHERE,
        IS_SOUND_ON,
        TILE,
        FAVORITE_SONG_TITLE,
        COUNT_UNLOCKED_SONGS,
        PLAY_COUNT_THIS_SONG_BEFORE,
        COUNT_UNLOCKED_TILES,
    }
}
