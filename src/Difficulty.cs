/// <summary>
/// The difficulty column of the example sheet (ExcelExampleData).
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard,
}
