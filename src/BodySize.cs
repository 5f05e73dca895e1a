/*
 * Holds a full width, which GameCtrl halves for spacing and resetting cars.
 */
using UnityEngine;

public class BodySize : MonoBehaviour
{
    public int body_x;
}
