/*
 * Init names the page's objects and gives each level button its number, and SetParenting moves the
 * graphics into the scroll's layers and records where the level numbers sit. UpdateAspect reads
 * the numbers Init stored in the buttons and puts each title back at the position SetParenting
 * recorded before it picks the sprites. Update watches whether the page overlaps the scroll view
 * and switches the graphics only when that changes. The level arrays are indexed in step by the
 * length of levelsBg, so each must hold at least that many entries.
 */
using UnityEngine;
using UnityEngine.UI;


// One page of six levels in the levels scroll. After Init its graphics are moved into the scroll's layers
// (0: backgrounds, 1: points and wildcards, 2: labels, 3: buttons); the arena itself stays in the scroll
// content and only turns its graphics off while it is outside the scroll view.
public class Arena : MonoBehaviour
{
	private const int levelsPerArena = 6;
	private const int pointsForWildcardLevel = 5;

	private static readonly Color colorTitleLocked = Color.grey;
	private static readonly Color colorTitleUnplayed = new Color(236.0f / 255.0f, 217 / 255.0f, 191 / 255.0f, 1);
	private static readonly Color colorTitlePlayed = Color.white;

	/// <summary>
	/// Counted from 1: arena 1 holds levels 1 to 6.
	/// </summary>
	[HideInInspector] public int arenaNumber;
	[HideInInspector] public ScrollLevels scrollLevels;

	public Text titleLabel;
	public Image titleBg;

	public Image[] levelsBg;
	public Text[] levelsTitle;
	public Image[] levelsPoints;
	public Image[] levelsWildcards;
	public ButtonLevel[] levelsButton;

	// Anchored positions of the level numbers in their layer, where they sit above the points
	[HideInInspector] public Vector2[] levelsTitleInitialPositions;

	// Drawn as locked by the last UpdateAspect
	[HideInInspector] public bool lockedAspect;
	/// <summary>
	/// Starts true, so the first Update turns the graphics off only for a page that begins outside
	/// the view.
	/// </summary>
	[HideInInspector] public bool isVisible = true;

	private RectTransform rectTransform_;
	public RectTransform rectTransform
	{
		get
		{
			if (rectTransform_ == null)
			{
				// Looked up once and cached for the later calls.
				rectTransform_ = GetComponent<RectTransform>();
			}
			return rectTransform_;
		}
	}

	/// <summary>
	/// Reused every frame, so the visibility test allocates nothing.
	/// </summary>
	private Vector3[] corners = new Vector3[4];
	private Vector3[] viewCorners = new Vector3[4];

	void Update()
	{
		bool visible = IsInScrollView();
		if (visible != isVisible)
		{
			isVisible = visible;
			UpdateVisibility();
		}
	}

	public virtual void Init()
	{
		name = "Arena " + arenaNumber;
		titleLabel.text = ("ARENA " + arenaNumber);
		titleBg.name = "arena_" + arenaNumber + "_" + titleBg.name;
		titleLabel.name = "arena_" + arenaNumber + "_" + titleLabel.name;

		for (int i = 0; i < levelsBg.Length; i++)
		{
			// Example: arena 3 gives levels 13 for i = 0 up to 18 for i = 5.
			int levelNumber = (arenaNumber - 1) * levelsPerArena + i + 1;
			levelsTitle[i].text = levelNumber.ToString();
			levelsBg[i].name = "bg level " + levelNumber;
			levelsTitle[i].name = "title level " + levelNumber;
			levelsPoints[i].name = "points level " + levelNumber;
			levelsWildcards[i].name = "wildcard level " + levelNumber;
			levelsButton[i].name = "button level " + levelNumber;
			levelsButton[i].levelNumber = levelNumber;
			levelsButton[i].gameMode = GameMode.Normal;
		}
	}

	public virtual void SetParenting()
	{
		titleBg.rectTransform.SetParent(scrollLevels.GetLayer(0));
		titleLabel.rectTransform.SetParent(scrollLevels.GetLayer(2));
		// Later siblings draw on top, so the arena title goes under the level numbers, which are
		// appended last.
		titleLabel.rectTransform.SetAsFirstSibling();

		levelsTitleInitialPositions = new Vector2[levelsTitle.Length];
		for (int i = 0; i < levelsBg.Length; i++)
		{
			// The title's old holder is read before the title moves. Once its graphics are moved
			// out, the holder is destroyed, unless it is the arena itself or the button, which has
			// just moved to layer 3.
			GameObject goParentToDelete = levelsTitle[i].transform.parent.gameObject;
			levelsBg[i].rectTransform.SetParent(scrollLevels.GetLayer(0));
			levelsPoints[i].rectTransform.SetParent(scrollLevels.GetLayer(1));
			levelsWildcards[i].rectTransform.SetParent(scrollLevels.GetLayer(1));
			levelsTitle[i].rectTransform.SetParent(scrollLevels.GetLayer(2));
			levelsTitle[i].rectTransform.SetAsLastSibling();
			levelsButton[i].transform.SetParent(scrollLevels.GetLayer(3));
			// Recorded after the move, so the position is in the layer's space.
			levelsTitleInitialPositions[i] = levelsTitle[i].rectTransform.anchoredPosition;

			if (goParentToDelete != gameObject && goParentToDelete != levelsButton[i].gameObject)
			{
				Destroy(goParentToDelete);
			}
		}
	}

	public virtual void UpdateVisibility()
	{
		titleBg.enabled = isVisible;
		titleLabel.enabled = isVisible;

		for (int i = 0; i < levelsBg.Length; i++)
		{
			if (levelsBg[i] != null)
			{
				levelsBg[i].enabled = isVisible;
				levelsTitle[i].enabled = isVisible;
				levelsPoints[i].enabled = isVisible;
				levelsWildcards[i].enabled = isVisible;
			}
		}
	}

	// Draws each level as locked, not yet finished, finished (its points) or completed (5 points: the wildcard)
	public virtual void UpdateAspect()
	{
		// With no economy yet, the levels keep their current look.
		if (!Economy.hasInstance)
		{
			return;
		}

		SpriteManager sprites = SpriteManager.GetInstance();
		bool locked = IsLocked();
		lockedAspect = locked;

		for (int i = 0; i < levelsBg.Length; i++)
		{
			Economy.LevelData levelData = Economy.GetLevelData(levelsButton[i].levelNumber);
			bool finished = levelData != null && levelData.record > 0;
			// Clamped to the range of the points sprites. Example: with 6 sprites, 7 points shows
			// sprite 5.
			int points = levelData != null ? Mathf.Clamp(levelData.currentPoints, 0, sprites.spritePoints.Length - 1) : 0;

			// Scale, wildcard and title position are reset on every pass because the unfinished
			// branch moves the title and the other branches do not move it back.
			levelsPoints[i].rectTransform.localScale = Vector3.one;
			levelsWildcards[i].rectTransform.localScale = Vector3.one;
			levelsWildcards[i].gameObject.SetActive(false);
			if (levelsTitleInitialPositions != null && i < levelsTitleInitialPositions.Length)
			{
				levelsTitle[i].rectTransform.anchoredPosition = levelsTitleInitialPositions[i];
			}

			// A locked arena shows every level as locked, whatever has been played.
			if (locked)
			{
				levelsBg[i].sprite = sprites.spriteLevelLocked;
				levelsPoints[i].sprite = sprites.spritePointsLocked;
				levelsPoints[i].gameObject.SetActive(true);
				levelsTitle[i].color = colorTitleLocked;
			}
			else if (!finished)
			{
				levelsBg[i].sprite = sprites.spriteLevelUnplayable;
				levelsPoints[i].sprite = sprites.spritePoints[0];
				levelsPoints[i].gameObject.SetActive(false);
				levelsTitle[i].color = colorTitleUnplayed;

				// No points yet: the number moves down to the middle of the level
				Vector3 titlePosition = levelsTitle[i].rectTransform.position;
				// World positions are used because the title and the background sit in different
				// layers.
				titlePosition.y = levelsBg[i].rectTransform.position.y;
				levelsTitle[i].rectTransform.position = titlePosition;
			}
			else if (points >= pointsForWildcardLevel)
			{
				levelsBg[i].sprite = sprites.spriteLevelFreePlay;
				levelsPoints[i].sprite = sprites.spritePoints[points];
				levelsPoints[i].gameObject.SetActive(false);
				levelsWildcards[i].gameObject.SetActive(true);
				levelsTitle[i].color = colorTitlePlayed;
			}
			else
			{
				levelsBg[i].sprite = sprites.spriteLevelPlayed;
				levelsPoints[i].sprite = sprites.spritePoints[points];
				levelsPoints[i].gameObject.SetActive(true);
				levelsTitle[i].color = colorTitlePlayed;
			}
		}
	}

	public bool IsLocked()
	{
		// Locked only while the total points are below the arena's threshold and the arenas have
		// not been purchased.
		return Economy.totalPoints < EconomySettings.GetUnlockPointsForArena(arenaNumber) && !Economy.arenasPurchased;
	}

	// Whether the arena overlaps the scroll view horizontally
	private bool IsInScrollView()
	{
		if (scrollLevels == null || scrollLevels.scrollController == null || scrollLevels.scrollController.rectTransform == null)
		{
			// Without a scroll view to test against, the last value is kept, so nothing changes.
			return isVisible;
		}

		rectTransform.GetWorldCorners(corners);
		scrollLevels.scrollController.rectTransform.GetWorldCorners(viewCorners);
		// GetWorldCorners gives bottom-left first and top-right third. The page counts as in view
		// when its right edge is not left of the view's left edge and its left edge is not right
		// of the view's right edge, so touching edges count as in view.
		return corners[2].x >= viewCorners[0].x && corners[0].x <= viewCorners[2].x;
	}
}
