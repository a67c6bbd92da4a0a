/*
 * Picks the white or bonus tile sprite, using the second variant for tile sets numbered 18 and
 * above.
 */
using UnityEngine;

public class TileGameTexture : MonoBehaviour
{
    public Sprite[] whiteSprites;
    public Sprite[] bonusTileSprites;

    public enum TileGameTextureType
    {
        White = 0,
        BonusTile,
    }

    public Sprite GetSprite(TileGameTextureType textureType)
    {
        int depth = 0;
        // Player TileIndex values from 18 upward use array slot 1, and lower ones use slot 0, so
        // each array needs two entries.
        if(MonoSingleton<PlayerDataManager>.Inst.TileIndex >= 18)
            depth= 1;

        switch (textureType)
        {
            case TileGameTextureType.White:
                return whiteSprites[depth];
            case TileGameTextureType.BonusTile:
                return bonusTileSprites[depth];
            default:
                return null;
        }
    }
}
