/*
 * A tutorial arena that adds nothing to Arena and uses all of its behavior unchanged.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArenaTutorial : Arena
{
}
