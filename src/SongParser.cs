/*
 * Turns a JSON song description into timed tile chords and answers per-step queries during play.
 * ParseTheSong reads the header tempo pairs, then walks each positive-duration track's notes in
 * order: a key ending in "0" opens a row, and the notes after it up to the next such key become
 * that row's sounds, except keys ending in "-1", which mark tier-up times. Each row becomes one or
 * two Chords filed in dicChord under the row's start time, with columns from GetRandomRow, whose
 * listPrevRow carries state between rows. After parsing, GetChords, GetUpgradePointOfTier and
 * IsEndOfSong map an integer step to song time.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.Linq;
using System.IO;
using System;
using UnityEngine.UI;
using PathologicalGames;

public class SongParser : MonoSingleton<SongParser>
{
    public bool isTestTool = false;
    public InputField inputField;
    public Text feedback;

    public int bpm;
    public int bpmIncrementPerLoop;
    public int rushBPM;
    public int rushBPMIncrementPerLoop;
    public double durationOfSong;

    public int loop;
    public Music curMusic;

    private Dictionary<double, List<Chord>> dicChord = new Dictionary<double, List<Chord>>();//각 키는 몇초인가? value 는 들어있는 키는 무엇인가?
    public List<double> listUpgradePointOfTier = new List<double>();
    public float singleKeyDuration = 0.25f;
    public List<int> listScoreByEachTier = new List<int>();

    /// <summary>
    /// Columns used by the previous row, kept so the next GetRandomRow call avoids them; it holds
    /// one entry, or two for a double tile.
    /// </summary>
    List<int> listPrevRow = new List<int>();

    public override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        if (isTestTool)
        {
            OnValueChanged();
        }
    }

    public void OnValueChanged()
    {
        // Reparsing is refused during play so the chord table is not cleared under a running game.
        if (MonoSingleton<GameManager>.Inst.isPlaying == true)
            return;

        JSONNode jsonData = null;
        // Reads straight from the project's Resources folder on disk by the typed name, so it
        // works only where Application.dataPath points at that folder.
        if (inputField && File.Exists(Application.dataPath + "/Resources/" + inputField.text + ".txt"))
        {
            jsonData = JSON.Parse(File.ReadAllText(Application.dataPath + "/Resources/" + inputField.text + ".txt"));
        }

        if (jsonData == null)
        {
            if (feedback)
                feedback.text = "파일이 없어요.";
            return;
        }
        else
        {
            if (feedback)
                feedback.text = "굿!";
        }

        ParseTheSong(jsonData);
    }

    /// <summary>
    /// Keeps the Music so tiles can later read its Tier.
    /// </summary>
    public void ParseTheSong(TextAsset textAsset, Music music)
    {
        curMusic = music;
        ParseTheSong(JSON.Parse(textAsset.text));
    }

    public void ParseTheSong(JSONNode jsonData)
    {

        // All three tables are cleared so a new song never mixes with the last one; listPrevRow is
        // not cleared, so the first row still avoids the previous song's last columns.
        dicChord.Clear();
        listUpgradePointOfTier.Clear();
        listScoreByEachTier.Clear();

        // Both header fields are comma pairs and need at least two parts, or indexing [1] throws;
        // the first values feed bpm and bpmIncrementPerLoop, the second values the rush fields. A
        // part that fails TryParse leaves 0.
        string bpmString = jsonData["header"]["bpm"];
        string[] bpmStringSplit = bpmString.Split(',');
        string ppqString = jsonData["header"]["PPQ"];
        string[] ppqStringSplit = ppqString.Split(',');

        int.TryParse(bpmStringSplit[0], out this.bpm);
        int.TryParse(ppqStringSplit[0], out this.bpmIncrementPerLoop);
        int.TryParse(bpmStringSplit[1], out this.rushBPM);
        int.TryParse(ppqStringSplit[1], out this.rushBPMIncrementPerLoop);

        foreach (JSONNode track in jsonData["tracks"])
        {
            // Every track with a positive duration overwrites durationOfSong, so the last such
            // track sets it, while chords from all of them build up in dicChord. The added 5 ×
            // 0.25 = 1.25 s pads the loop length.
            if (track["duration"].AsFloat > 0)
            {
                durationOfSong = RoundNumber(track["duration"].AsFloat + (singleKeyDuration * 5));

                List<Note> notes = new List<Note>();

                foreach (JSONNode note in track["notes"])
                {
                    Note newNote = new Note();
                    // Times are rounded to 3 decimals here so they match the rounded keys
                    // GetChords computes later.
                    newNote.SetData(note["name"], RoundNumber(note["time"].AsDouble), RoundNumber(note["duration"].AsDouble));
                    notes.Add(newNote);
                }

                int score = 0;
                double tierUpPoint = -1;

                for (int i = 0; i < notes.Count; i++)
                {
                    // Notes before the first "0" key, and any not consumed by a row scan, are
                    // skipped.
                    if (notes[i].Key.EndsWith("0"))
                    {
                        List<Note> notesPerRow = new List<Note>();
                        int j = i;
                        while (j + 1 < notes.Count)
                        {
                            if (notes[j + 1].Key.EndsWith("0"))
                            {
                                break;
                            }
                            // A "-1" marker is recorded as a tier-up time and kept out of the
                            // row's sounds.
                            if (notes[j + 1].Key.EndsWith("-1"))
                            {
                                tierUpPoint = notes[j + 1].Time;
                                listUpgradePointOfTier.Add(notes[j + 1].Time);
                                j++;
                            }
                            else
                            {
                                Note note = new Note();
                                note.SetData(notes[j + 1].Key, notes[j + 1].Time, notes[j + 1].Duration);
                                notesPerRow.Add(note);
                                j++;
                            }
                        }

                        // Tile length in steps, e.g. a 0.5 s row note with 0.25 s steps gives 2.
                        int sizeOfTile = (int)RoundNumber(notes[i].Duration / singleKeyDuration);
                        // D0 and F0 rows become two tiles in opposite columns, row and (row + 2) %
                        // 4, each getting a random half of the row's sounds; either half may be
                        // empty.
                        bool doubleTile = (notes[i].Key == "D0" || notes[i].Key == "F0");
                        int row = GetRandomRow(doubleTile);

                        if (doubleTile == true)
                        {
                            List<Note> newList1 = new List<Note>();
                            List<Note> newList2 = new List<Note>();

                            for (int k = 0; k < notesPerRow.Count; k++)
                            {
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    newList1.Add(notesPerRow[k]);
                                }
                                else
                                {
                                    newList2.Add(notesPerRow[k]);
                                }
                            }

                            AddChordData(newList1, notes[i].Time, sizeOfTile, row, ref score);
                            AddChordData(newList2, notes[i].Time, sizeOfTile, (row + 2) % 4, ref score);
                        }
                        else
                        {
                            AddChordData(notesPerRow, notes[i].Time, sizeOfTile, row, ref score);
                        }

                        // The running score is stored as a tier boundary only when a tier marker
                        // shares this row's start time.
                        if (notes[i].Time == tierUpPoint)
                        {
                            listScoreByEachTier.Add(score);
                        }
                        // Jumps to the last consumed note, so the loop's i++ lands on the next "0"
                        // key.
                        i = j;
                    }
                }
            }
        }

        // The test tool warns when the tier count is not three.
        if (isTestTool)
        {
            if (feedback)
            {
                if (listScoreByEachTier.Count != 3)
                    feedback.text = "티어를 확인해주세요.";
            }
        }

        // Needs at least three tier scores or indexing throws. It appends three more derived from
        // the first and third, e.g. [10, 25, 40] gains 50, 80 and 120.
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[0]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2]);
        listScoreByEachTier.Add(listScoreByEachTier[2] + listScoreByEachTier[2] + listScoreByEachTier[2]);

        if (!isTestTool)
        {
            MonoSingleton<SceneControlManager>.Inst.LoadScene(SceneType.Game, SceneChangeEffect.Loading);
        }
    }

    /// <summary>
    /// The key is the row start time; each chord adds sizeOfTile × 2 − 1 to the running score, so
    /// sizes 1, 2 and 3 give 1, 3 and 5. Chords sharing a start time are listed together.
    /// </summary>
    private void AddChordData(List<Note> notes, double key, int sizeOfTile, int row, ref int score)
    {
        //몇칸인지 파악!
        score += (sizeOfTile * 2 - 1);

        Chord chord = new Chord();
        chord.SetData(notes, sizeOfTile, row);

        if (dicChord.ContainsKey(key))
        {
            dicChord[key].Add(chord);
        }
        else
        {
            dicChord.Add(key, new List<Chord> { chord });
        }
    }

    /// <summary>
    /// Removes the previous columns, and for a double tile their opposites too. In each case two or
    /// more columns remain. Example: previous {1} with a double tile leaves {0, 2}; previous {0, 2}
    /// with a double tile leaves {1, 3}.
    /// </summary>
    private int GetRandomRow(bool isDoubleTile)
    {
        List<int> listRemain = new List<int> { 0, 1, 2, 3 };
        foreach (var prevRow in listPrevRow)
        {
            listRemain.Remove(prevRow);
            if (isDoubleTile == true)
            {
                listRemain.Remove((prevRow + 2) % 4);
            }
        }

        int row = listRemain[UnityEngine.Random.Range(0, listRemain.Count)];

        listPrevRow.Clear();
        listPrevRow.Add(row);
        if (isDoubleTile)
        {
            listPrevRow.Add((row + 2) % 4);
        }

        return row;
    }

    /// <summary>
    /// Returns true once per crossing into a new loop. Loop is floor(order × 0.25 /
    /// durationOfSong), e.g. order 80 with a 20 s song gives 1, changed from 0.
    /// </summary>
    public bool IsEndOfSong(int order)
    {
        int tempLoop = loop;
        loop = (int)((order * singleKeyDuration) / durationOfSong);

        if (tempLoop != loop) //loop 가 바뀌었는지
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The step is wrapped into one song length and rounded to match parsing keys. With 0.25 s
    /// steps and a 20 s song, orders 10 and 90 both map to 2.5. It returns null when no row starts
    /// then.
    /// </summary>
    public List<Chord> GetChords(int order)
    {
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (dicChord.ContainsKey(key))
        {
            return dicChord[key];
        }
        return null;
    }

    public bool GetUpgradePointOfTier(int order)
    {
        double key = RoundNumber((order * singleKeyDuration) % durationOfSong);
        if (listUpgradePointOfTier.Contains(key))
        {
            return true;
        }
        return false;
    }

    private double RoundNumber(double value)
    {
        return System.Math.Round(value, 3);
    }

    /// <summary>
    /// Only the loop counter is reset; the parsed song stays.
    /// </summary>
    public void ResetData()
    {
        loop = 0;
    }
}
