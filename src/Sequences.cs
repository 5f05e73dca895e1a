/*
 * Builds a 2-second tween. The target rises to y 2 while rotating, then its Y scale flattens, and
 * a 4-unit x move is inserted to span both steps. The whole tween then plays yoyo four times.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour {

    public Transform target;

    void Start () {

        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOMoveY(2, 1));

        sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        sequence.Append(target.DOScaleY(0.2f, 1));
        sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative());
        sequence.SetLoops(4, LoopType.Yoyo);
    }
}
