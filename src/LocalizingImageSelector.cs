/*
 * On Start, swaps the Image's sprite for Korean or Japanese system languages. The existing sprite
 * stays for any other language, or when the matching sprite is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizingImageSelector : MonoBehaviour
{
    public bool setNativeSize;
    public Sprite SpriteKorean;
    public Sprite SpriteJapanese;

    void Start()
    {
        var image = GetComponent<Image>();
        if (image)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    if (SpriteKorean)
                    {
                        image.sprite = SpriteKorean;
                    }
                    break;
                case SystemLanguage.Japanese:
                    if (SpriteJapanese)
                    {
                        image.sprite = SpriteJapanese;
                    }
                    break;
                default:
                    break;
            }

            // Native sizing applies for every language, including when the sprite was not swapped.
            if (setNativeSize)
            {
                image.SetNativeSize();
            }
        }
    }
}
