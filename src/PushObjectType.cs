/*
 * Kinds of pushable object, box 1 and ball 2; the value 0 matches neither.
 */
using UnityEngine;

[ExecuteInEditMode]
public enum PushObjectType
{
    box = 1,
    ball = 2,
}
