using UnityEngine;

public class FollowTarget : MonoBehaviour {

    public Transform target;
    Vector3 offset = new Vector3(0, 0, 0);
    float dis_y;
    // Use this for initialization
    void Start () {
        offset = transform.position - target.position;
        // Only the z distance is kept, because Update moves the camera along z alone.
        dis_y = transform.position.z - target.position.z;
    }	
	void LateUpdate22 () {
        transform.position = new Vector3(target.position.x + offset.x, transform.position.y, target.position.z + offset.z);
    }

    void Update() {
        if (Global.gameOver) {
            return;
        }

        if (target != null) {
            float sf = target.position.z + dis_y;
            float dt = transform.position.z;

            // Each frame closes 20% of the remaining z gap, so the camera eases after the target
            // instead of snapping.
            dt = Mathf.Lerp(dt, sf, 0.2f);

            transform.position = new Vector3(transform.position.x, transform.position.y, dt);
        }
    }
}
