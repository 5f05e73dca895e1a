/*
 * Lets aniOver start the final score display through the UICtrl in ui.
 */
using UnityEngine;

public class OverP : MonoBehaviour {

    public UICtrl ui;

    private void aniOver()
    {
        ui.startShowScore();
    }
}
