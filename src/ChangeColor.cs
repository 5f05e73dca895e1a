/*
 * On start, gives the mesh renderer a random entry of matList, which must be non-empty.
 */
using UnityEngine;

public class ChangeColor : MonoBehaviour {

    public Material[] matList;
    bool flash = false;
    Color old;
    Material m;
    bool oldColor;
    // Use this for initialization
    void Start () {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material = matList[Random.Range(0, matList.Length)];
    }
}
