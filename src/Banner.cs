using UnityEngine;

/// <summary>
/// A notice shown over the screen for a few seconds, then destroyed.
/// </summary>
public class Banner : MonoBehaviour
{
    const float ShowTime = 3f;

    void Start()
    {
        Destroy(gameObject, ShowTime);
    }
}
