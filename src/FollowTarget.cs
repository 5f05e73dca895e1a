/*
 * Trails the target along z only, at the z distance measured in Start, and leaves x and y as they
 * are.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {

    public Transform target;
    Vector3 offset = new Vector3(0, 0, 0);
    float dis_z;
    // Use this for initialization
    void Start () {
        offset = transform.position - target.position;
        dis_z = transform.position.z - target.position.z;
    }	
	void LateUpdate22 () {
        transform.position = new Vector3(target.position.x + offset.x, transform.position.y, target.position.z + offset.z);
    }

    void Update() {
        // Following stops once the game has ended.
        if (Global.gameOver) {
            return;
        }

        if (target != null) {
            float targetZ = target.position.z + dis_z;
            float z = transform.position.z;

            // Each frame covers 20% of the remaining gap, so a gap of 5 becomes 4, then 3.2.
            z = Mathf.Lerp(z, targetZ, 0.2f);

            transform.position = new Vector3(transform.position.x, transform.position.y, z);
        }
    }
}
