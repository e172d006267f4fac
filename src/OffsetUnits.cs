/*
 * Units an offset may be measured in, implicitly numbered 0 to 2.
 */
using UnityEngine;

public enum OffsetUnits
{
    ScreenUnits,
    SpriteUnits,
    Fraction,
}
