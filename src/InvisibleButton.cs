using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InvisibleButton : Graphic
{
    public override bool Raycast(Vector2 sp, Camera eventCamera)
	{
        return true;
    }

    //Called by UI to make sure there is geometry (context: SortedComponent<T>)
    protected override void OnFillVBO(List<UIVertex> vbo)
    {

    }

}
