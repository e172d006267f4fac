/*
 * Three jump ramp shapes numbered from 1, so the value 0 matches no shape.
 */
using UnityEngine;

[ExecuteInEditMode]
public enum JumpRampType
{
	Flat = 1,
	Curved = 2,
	Circular = 3,
}
