using DG.Tweening;
using UnityEngine;

public class Basics : MonoBehaviour
{
    //Assign the 2 cubes from the inspector
    public Transform cubeA;
    public Transform cubeB;

    void Start()
    {
        //Set DOTween's log behaviour to the minimum for faster performance!
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        //START LOOP -------------------------------------------------------------------
        //Start 2 virtual loops (using 2 different systems - same result)

        //1. DOTWEEN WAY ---------------------  
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

        //2. NORMAL WAY -----------------------
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        //-------------------------------------------------------------------START LOOP
    }
}
