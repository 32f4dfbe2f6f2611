/*
 * Pops an icon and a triangle in and out with DOTween. Start hides both at zero scale and tints
 * the triangle half-transparent white. PlayAnimation builds one sequence holding two sub-sequences
 * that run side by side. Each scales its target up to 1 over 0.2 s, then back to 0 starting at 1
 * s.
 */
using UnityEngine;
using DG.Tweening;

public class PassiveSkillEffect : MonoBehaviour {

    public RectTransform icon;
    public RectTransform triangle;
    Sequence seq;

    // Use this for initialization
    void Start () {
        icon.transform.localScale = Vector3.zero;
        triangle.transform.localScale = Vector3.zero;
        triangle.GetComponent<UnityEngine.UI.RawImage>().color = new Color(1, 1, 1, 0.5f);
    }

    public void PlayAnimation()
    {
        seq = DOTween.Sequence();
        Sequence iconSeq = DOTween.Sequence();
        iconSeq.Insert(0, icon.DOScale(1f, 0.2f));
        iconSeq.Insert(1f, icon.DOScale(0f, 0.2f));
        seq.Insert(0, iconSeq);
        Sequence triangleSeq = DOTween.Sequence();
        triangleSeq.Insert(0f, triangle.DOScale(1f, 0.2f));
        triangleSeq.Insert(1f, triangle.DOScale(0f, 0.2f));
        seq.Insert(0, triangleSeq);
        seq.Play();
    }
}
