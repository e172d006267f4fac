/*
 * A GenericDialog that only adds a public image reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayWildcardGame : GenericDialog {
	public Image image;
}
