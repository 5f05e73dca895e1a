using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Jump : MonoBehaviour {
    public float speed = 2f;
    public  Vector3 targetPos;
    public Vector3 topPos;
    private float distanceToTarget;
    bool move;
    bool isUp = true;
    Sequence seq;

    // Use this for initialization
    void Start () {
    }
    IEnumerator Shoot() {
        while (move) {
            transform.LookAt(targetPos);

            // The pitch falls from 45 degrees toward 0 as the target nears, and is clamped to 42.
            float angle = Mathf.Min(1, Vector3.Distance(transform.position, targetPos) / distanceToTarget) * 45;
            transform.rotation = transform.rotation * Quaternion.Euler(Mathf.Clamp(-angle, -42, 42), 0, 0);

            //When the arrow closes to the target, make it coliide
            float currentDist = Vector3.Distance(transform.position, targetPos);
            if (currentDist < 0.5f)
                move = false;

            //Make a jump. 
            transform.Translate(Vector3.forward * Mathf.Min(speed * Time.deltaTime, currentDist));
            yield return null;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // A release during a jump is ignored, so jumps never overlap.
        if (Input.GetButtonUp("Fire1") && (seq == null || !seq.IsActive()))
        {
            // The peak is 1.5 ahead at y 2 and the landing 3 ahead at y 1. Each leg takes 0.2 s,
            // and x is forced to 0.
            topPos = new Vector3(0, 2, transform.position.z + 1.5f);
            targetPos = new Vector3(0, 1, transform.position.z + 3);
            seq = DOTween.Sequence();
            seq.Append(transform.DOMove(topPos, 0.2f));
            seq.Append(transform.DOMove(targetPos, 0.2f));
            seq.OnComplete(moveOver);
        }

    }

    void moveOver() {
        print("----------moveOver");
    }
}
