/*
 * Turns on shadow casting for this object's renderer on Awake.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ShadowSprite : MonoBehaviour {
  
  void Awake ()
  {
    GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
  }
}
