using DG.Tweening;
using UnityEngine;

public class PopupOpenTweener : MonoBehaviour
{
    public GameObject ObjMainPanel;

    public float startScale = 0.4f, tweenTime = 0.4f;

    // Start is called before the first frame update
    private void Start()
    {
        // A missing panel skips the tween; From() grows it from startScale back to its scene
        // scale.
        if (ObjMainPanel)
            ObjMainPanel.transform.DOScale(startScale, tweenTime).From().SetEase(Ease.OutBack);
    }
}
