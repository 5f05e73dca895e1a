using UnityEngine;

public class CarNpc : MonoBehaviour {
    public float speed = 5f;
    public GameObject frontCube;
    public int idx;
    /// <summary>
    /// Only 2 and 3 are acted on; other values leave the cube still.
    /// </summary>
    public int dir;//0up,1down,2left,3right
    public float my_half_width;
    public float other_half_width;
    public float end_x;
    public int score;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // The pause flag freezes every lane while the death sequence plays.
        if (Global.pause) {
            return;
        }
        switch (dir) {
            case 2:
                transform.position = transform.position + Vector3.left * speed * Time.deltaTime;
                break;
            case 3:
                transform.position = transform.position + Vector3.right * speed * Time.deltaTime;
                break;
        }

        checkOut();
    }

    void checkOut()
    {
        switch (dir) {
            case 2:

                // Past end_x the cube wraps around, so a lane never runs out of cubes.
                if (transform.position.x <=end_x) {
                    reSetX();
                }
                break;
            case 3:

                if (transform.position.x >=end_x) {
                    reSetX();
                }
                break;
        }    
    }

    void reSetX()
    {
        Vector3 tp = transform.position;
        if (dir == 2)
        {
            // This puts the cube just behind frontCube, spaced by both half-widths plus a 1–3 gap
            // (the int Random.Range excludes 4). With frontCube at x=10, other_half_width 1,
            // my_half_width 1.5 and a gap of 2, x is 14.5.
            tp.x = frontCube.transform.position.x + other_half_width + Random.Range(1, 4) + my_half_width;
        }
        else
        {
            tp.x = frontCube.transform.position.x - other_half_width - Random.Range(1, 4) - my_half_width;
        }
        transform.position = tp;
    }

    void removeMe() {
        Destroy(gameObject);
        Destroy(this);
    }
}
