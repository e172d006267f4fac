/*
 * Declares a component with no members, so adding it gives no behaviour.
 */
using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour {
}
