/*
 * Starts the cross-promotion data load once, when this component starts.
 */
using UnityEngine;

public class FFCrossPromotionDemo : MonoBehaviour
{
    void Start()
    {
        FFCrossPromotion.Inst.LoadData();
    }


    void Update() { }
}
