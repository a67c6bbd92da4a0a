/*
 * Stores rows of data in a Unity ScriptableObject asset. ExcelExample holds the row array plus
 * hidden sheet and worksheet names. Each ExcelExampleData row keeps its id, name, strength and
 * difficulty in private serialized fields that Unity saves, reached through plain get/set
 * properties.
 */
using UnityEngine;

[System.Serializable]
public class ExcelExample : ScriptableObject
{
	public ExcelExampleData[] dataArray;

	[HideInInspector][SerializeField]
    public string SheetName = string.Empty;
    [HideInInspector][SerializeField]
    public string WorksheetName = string.Empty;

    /// <summary>
    /// A null array becomes empty, so code reading dataArray can loop over it without a null check.
    /// </summary>
    private void OnEnable()
    {
        if (this.dataArray == null)
        {
            this.dataArray = new ExcelExampleData[0];
        }
    }
}

[System.Serializable]
public class ExcelExampleData {
    [SerializeField]
    private int id;

    [SerializeField]
    private string name;

    [SerializeField]
    private float strength;

    [SerializeField]
    private Difficulty difficulty;

    public int Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public float Strength
    {
        get
        {
            return this.strength;
        }
        set
        {
            this.strength = value;
        }
    }

    public Difficulty DIFFICULTY
    {
        get
        {
            return this.difficulty;
        }
        set
        {
            this.difficulty = value;
        }
    }
}
