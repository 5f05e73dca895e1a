/*
 * Static state shared across scripts. GameCtrl sets pause and gameOver, and CarNpc and
 * FollowTarget read them to stop moving.
 */
using UnityEngine;

public class Global : MonoBehaviour {

    public static bool isFirst = true;

    public static bool showMyAd = false;
    public static string rateUrl = "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8";

    public static bool pause;
    public static bool gameOver;
    public static int deadNum = 0;
    public static int score;
}
