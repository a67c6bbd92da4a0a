using UnityEngine;
using UnityEngine.UI;

public class JewelUpdate : MonoBehaviour {

  private Text textJewel;

  /// <summary>
  /// Shared by all instances. While false, Update stops polling and the text changes only through
  /// Refresh.
  /// </summary>
  public static bool update = true;

  // Use this for initialization
  void Start()
  {
    textJewel = GetComponent<Text>();
  }

  // Update is called once per frame
  void Update()
  {
    // Re-reads the jewel count every frame.
    if (update)
    {
      Refresh();
    }
  }

  public void Refresh()
  {
    textJewel.text = MonoSingleton<PlayerDataManager>.Inst.JewelCount.ToString();
  }
}
