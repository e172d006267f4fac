/*
 * Holds a reference to the level start's particles object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelStart : MonoBehaviour
{
    public GameObject particles;
}
