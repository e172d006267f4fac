/*
 * Provides one shared spawn-point transform, found by name or created on first use. Every static
 * accessor calls Init first. In the editor, or without an Economy instance, Init places the spawn
 * point at a "DEBUG Spawn" object if one exists. Otherwise it uses "Level Start" or "Level Start
 * Old" and sets isLevelStart.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
  private static UnityEngine.GameObject parentObject;
  private static SpawnPoint instance = null;
  public static bool isLevelStart = false;

  static void Init ()
  {
    // Unity's overloaded bool test also treats a destroyed component as missing, so Init runs
    // again after the SpawnPoint is destroyed.
    if (!instance)
    {
      parentObject = UnityEngine.GameObject.Find ("SpawnPoint");
      if (parentObject != null)
      {
        instance = parentObject.GetComponent<SpawnPoint> ();
      }
      else
      {
        parentObject = new UnityEngine.GameObject ("SpawnPoint");
        instance = parentObject.AddComponent<SpawnPoint> ();
      }

      if (Application.isEditor || !Economy.hasInstance) {
        GameObject debugSpawn = GameObject.Find("DEBUG Spawn");
        if (debugSpawn != null) {
          parentObject.transform.position = debugSpawn.transform.position;
          parentObject.transform.rotation = debugSpawn.transform.rotation;
        } else {
          GameObject levelStartGO = GameObject.Find("Level Start");
          if (levelStartGO == null) levelStartGO = GameObject.Find("Level Start Old");
          if (levelStartGO != null) {
						Debug.Log("init spawn point to Level Start");
						isLevelStart = true;

						// The spawn is lifted along the start object's local up by 0.5415 units.
						// For the old start it is overwritten with 0.75.
						parentObject.transform.position = levelStartGO.transform.TransformPoint(Vector3.up * 0.5415f);

						if(levelStartGO.name == "Level Start Old")
						{
							parentObject.transform.position = levelStartGO.transform.TransformPoint(Vector3.up * 0.75f);
						}

						parentObject.transform.rotation = levelStartGO.transform.rotation;
          }
        }
      }
    }
  }

  public static SpawnPoint GetInstance ()
  {
    Init ();

    return instance;
  }

  public static UnityEngine.GameObject GetGameObject ()
  {
    Init ();

    return parentObject;
  }

  public static void SetPosition (Vector3 pos, bool isAtLevelStart = false)
  {
    Init ();

    parentObject.transform.position = pos;
    // Each call overwrites isLevelStart, which defaults to false.
    isLevelStart = isAtLevelStart;
  }

  public static void SetRotation (Quaternion rot)
  {
    Init ();

    parentObject.transform.rotation = rot;
  }
}
