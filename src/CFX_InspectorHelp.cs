/*
 * Holds inspector help data and a lock flag; the Unlock editing context command clears Locked.
 */
using UnityEngine;

public class CFX_InspectorHelp : MonoBehaviour
{
    public bool Locked = false;
	public string Title;
	public string HelpText;
	public int MsgType = 0;
	
    [ContextMenu("Unlock editing")]
    void Unlock()
    {
        Locked = false;
    }
}
