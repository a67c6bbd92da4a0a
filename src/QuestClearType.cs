/// <summary>
/// Quest kinds; the quest sheet's Cleartype column holds these names.
/// </summary>
public enum QuestClearType
{
    PLAY_SONG,
    PLAY_SONG_NORMAL,
    PLAY_SONG_HARD,
    GET_SONG_STAR_COUNT,
    GET_SONG_CROWN_COUNT,
    SHARE_WITH_FRIENDS,
}
