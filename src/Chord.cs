/*
 * Holds a list of notes with a tile size and row, all set together through SetData after
 * construction.
 */
using System.Collections.Generic;

public class Chord
{
    public List<Note> Notes { get; private set; }
    public int SizeOfTile { get; private set; }
    public int Row { get; private set; }

    public void SetData(List<Note> notes, int sizeOfTile, int row)
    {
        this.Notes = notes;
        this.SizeOfTile = sizeOfTile;
        this.Row = row;
    }
}
