/*
 * Moves a road segment away once the player tagged Man is 4 or more units past it along z, then
 * has the player add a new road and destroys this one.
 */
using DG.Tweening;
using UnityEngine;


public class MoveRoad : MonoBehaviour
{
    private GameObject player;
    
    private float dis;

    private bool moveEnd;


    private void Start()
    {
        player = GameObject.FindWithTag("Man");
        
    }

    private void Update()
    {

        if (Global.gameOver)
        {
            return;
        }

        if (moveEnd)
        {
            return;
        }

        dis = Mathf.Abs(player.transform.position.z - transform.position.z);

        if (player.transform.position.z>transform.position.z && dis >= 4)
        {

            // Set before tweening, so the tween starts only once rather than every frame.
            moveEnd = true;
            transform.DOMoveZ(transform.position.z - 15f, 0.5f).OnComplete(addNewRoad);

        }

        

    }

    void addNewRoad()
    {
        player.BroadcastMessage("addNewRoad");
        Destroy(gameObject);
        Destroy(this);
    }
}
