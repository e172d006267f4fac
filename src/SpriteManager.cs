/*
 * Holds the inspector-assigned sprites for sound, music, arena, level, points, icon and gift
 * states. GetInstance finds the GameObject named "SpriteManager" on first use, caches its
 * component, and returns null if no such object exists.
 */
using UnityEngine;

public class SpriteManager : MonoBehaviour {

	private static SpriteManager instance;
	private static GameObject parentObject;

	public Sprite spriteSoundOn;
	public Sprite spriteSoundOff;

	public Sprite spriteMusicOn;
	public Sprite spriteMusicOff;

	public Sprite spriteArenaLocked;
	public Sprite spriteArenaUnlocked;

	public Sprite spriteLevelLocked;
	public Sprite spriteLevelUnplayable;
	public Sprite spriteLevelPlayed;
	public Sprite spriteLevelFreePlay;

	public Sprite spritePointsLocked;
	public Sprite[] spritePoints;

	public Sprite spriteIconPoint;
	public Sprite spriteIconLife;
	public Sprite spriteIconWildcard;

	public Sprite spriteGiftEnabled;
	public Sprite spriteGiftDisabled;

	static public SpriteManager GetInstance() {

		// Unity's bool conversion treats a destroyed component as false, so a destroyed instance
		// triggers a fresh lookup by name.
		if (!instance) {
			parentObject = GameObject.Find("SpriteManager");
			if (parentObject != null) {
				instance = parentObject.GetComponent<SpriteManager>();
			}
		}

		return instance;
	}
}
