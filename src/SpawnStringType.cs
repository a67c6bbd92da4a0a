/// <summary>
/// Pool prefab kinds, mapped to prefab names by SpawnString.
/// </summary>
public enum SpawnStringType
{
    Row,
    FaceEff,
    SoundSpot,
    LongTileSoundSpot,
    TileRow = Row,
}
