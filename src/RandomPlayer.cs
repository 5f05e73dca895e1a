/*
 * Activates the player model at the saved index headIdx, or a random one when that index is past
 * the array's end, and points follow at it.
 */
using UnityEngine;

public class RandomPlayer : MonoBehaviour {
    public GameObject[] players;


    public FollowTarget follow;

    void Start()
    {
        int headIdx = PlayerPrefs.GetInt("headIdx");
        if (headIdx >= players.Length)
        {
            headIdx = Random.Range(0, players.Length);
        }
        GameObject tempPlayer = players[headIdx];
        tempPlayer.SetActive(true);

        if (follow != null)
        {
            follow.target = tempPlayer.transform;
        }
        
    }
}
