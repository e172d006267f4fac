using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class GenericButton : UnityEngine.UI.Button {
   
}
