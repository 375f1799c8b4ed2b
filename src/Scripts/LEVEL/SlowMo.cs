/*
 * Holds only inspector data: a direction string, a new target Transform and a key object.
 */
using UnityEngine;

public class SlowMo : MonoBehaviour {

    public string direction;
    public Transform newTarget;
    public GameObject keyObject;
}
