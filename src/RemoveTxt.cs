/*
 * Spells score from sprite prefabs, turns 180 degrees about y, rises 4 units a second and destroys
 * itself after one second.
 */
using UnityEngine;

public class RemoveTxt : MonoBehaviour {

    public GameObject[] numList;


    public int score;

    void Start () {
        showNum(score);

        transform.localEulerAngles = new Vector3(0,180,0);

        Destroy(gameObject,1);
    }

    void Update () {
        transform.Translate(Vector2.up * Time.deltaTime *4);
    }


    /// <summary>
    /// numList[10] sits at the origin, and the digits start 0.18 to its right, each shifted by the
    /// previous sprite's width. For 25, digit 2 is at 0.18 and digit 5 at 0.18 plus the width of 2.
    /// </summary>
    void showNum(int n)
    {
        GameObject add = Instantiate(numList[10]);
        add.transform.SetParent(transform);
        add.transform.position = transform.position;

        char[] addc = n.ToString().ToCharArray();
        float posNow = 0.18f;
        for (int i = 0; i < addc.Length; i++)
        {
            int num = int.Parse(addc[i].ToString());
            GameObject tempN = Instantiate(numList[num]);
            tempN.transform.SetParent(transform);

            SpriteRenderer spr = tempN.GetComponent<SpriteRenderer>();
            Vector3 pos = transform.position;
            tempN.transform.position = new Vector3(pos.x + posNow, pos.y, pos.z);
            posNow += spr.sprite.bounds.size.x;
        }
    }
}
