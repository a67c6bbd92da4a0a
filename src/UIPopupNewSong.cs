/*
 * Popup listing the titles of up to five songs tagged as new, with a scale-in animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupNewSong : Popup
{
    public Text[] TextNewSongTitles;
    public GameObject ObjMainPanel;

    private void Start()
    {
        // From() makes the panel grow from scale 0.4 to its scene scale over 0.4 s.
        ObjMainPanel.transform.DOScale(0.4f, 0.4f).From().SetEase(Ease.OutBack);
        int index = 0;
        // Titles fill in the dictionary's enumeration order. The loop stops after five, so
        // TextNewSongTitles needs five entries, or as many as there are tagged songs.
        foreach (Music song in MonoSingleton<SongData>.Inst.dicMusic.Values)
        {
            if (song.Tag == 1)
            {
                MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextNewSongTitles[index]);
                TextNewSongTitles[index].text = song.musicTitle;
                if (++index == 5) break;
            }
        }
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        SoundSFX.Play(SFXIndex.Click);
    }
}
