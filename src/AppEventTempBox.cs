public class AppEventTempBox
{
    public int sessionGamePlayCount;        //세션국 플레이수
    public int interstitialPlayCount;       //광고이력없고, 노래를 끝까지 클리어한경우 광고가 동작하는 60% 확률 성공 횟수

    public int UnlockedSongsCount;          //기본 제공곡이 아닌 잠금이 풀린 곡의 수

    public int[] PlayCountPerSong;          //곡별 플레이 횟수(최대 10곡)

    public int RewardAdCount;               //광고 시청 횟수
    
    /// <summary>
    /// -1 marks the value as unset. SetParam then falls back to the live jewel count and resets
    /// this field to -1 after reading it.
    /// </summary>
    public int jewelBalanceBeforeEvent = -1;       //결제이펙트 터진 이벤트가 이루어지기전 잼 수
    public AppEventManager.NeededJewelsForWhat jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;       //잼이 필요한 용도
}
