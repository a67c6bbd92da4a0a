using UnityEngine;

/// <summary>
/// The loading overlay that UIManager shows during purchases and scene changes.
/// </summary>
public class UIModalLoading : MonoBehaviour
{
    public void FadeIn()
    {
        gameObject.SetActive(true);
    }

    public void FadeOut()
    {
        gameObject.SetActive(false);
    }
}
