/*
 * Builds and animates the horizontal level map. On the first Update, Init instantiates one
 * ArenaLevel per six levels side by side in the scroll content, sizes the content and layers to
 * match and applies the aspect scale; SetParenting and UpdateAspect then pass to each arena.
 * Arenas are numbered from 1, and a level's arena and in-arena index come from its 1-based number.
 * Other methods fade the layers together, pick the level to highlight and play the point and
 * unlock animations, setting isAnimating while they run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollLevels : MonoBehaviour {
	/// <summary>
	/// Levels are 1-based: arena n holds levels (n-1)*6+1 to n*6.
	/// </summary>
	private const int levelsPerArena = 6;
	/// <summary>
	/// Ending a level's animation at this many points adds the wildcard step.
	/// </summary>
	private const int pointsForWildcardLevel = 5;

	public ScrollRectController scrollController;
	
	//Layers
	public RectTransform[] layers;
	private CanvasGroup[] layersCanvasGroup;
	
	//Arenas
	public Arena[] arenas;
	private ArenaCrossPromo arenaCrossPromo;

	//Points animation
	public Image[] imagesAniLevel;	
	public Image[] imagesAniLevelPoints;
	public bool isAnimating;
	
	private RectTransform rectTransform;
	private Tweener tweenAlpha;
	
	[HideInInspector] public float alpha = 1;

	private bool firstUpdate = true;
	
	private Tweener[]  tweenLevelPoints = new Tweener[5];
	private Tween      tweenLevelBg;
	
	
	void Start() {
		rectTransform = GetComponent<RectTransform>();
	}


	/// <summary>
	/// Setup runs once, and the order matters: SetParenting and UpdateAspect walk the arenas that
	/// Init creates.
	/// </summary>
	void Update() {
		if (firstUpdate) {
			firstUpdate = false;
			Init();
			SetParenting();

			//init aspect scaling
			UpdateAspect();
		}
	}
	

	public void Init() {
		layersCanvasGroup = new CanvasGroup[layers.Length];
		
		for(int i=0; i<layers.Length; i++) {
			layersCanvasGroup[i] = layers[i].gameObject.GetComponent<CanvasGroup>();
		}

		float scrollPadding = 0.0f;
		float posX = scrollPadding;
		const float posY = -80.0f;
		RectTransform scrollContent = scrollController.scrollRect.content;

		//init layout arenas
		int levelsCount = Globals.levelsCount;
		int arenasCount = levelsCount / levelsPerArena;
		// Rounds up so a partial last arena still gets one: 20 levels give 3 full arenas plus 1.
		if (levelsCount % levelsPerArena > 0) arenasCount++;

		// Slot 0 stays null so arenas[n] is arena n; loops over arenas skip it.
		arenas = new Arena[arenasCount + 1];
		arenas[0] = null;
		ArenaLevel arenaTemplate = Resources.Load<ArenaLevel>("ArenaLevels");
		for (int i = 1; i <= arenasCount; i++) {
			ArenaLevel arena = Object.Instantiate(arenaTemplate);
			arena.arenaNumber = i;
			arena.scrollLevels = this;
			arenas[i] = arena;

			arena.rectTransform.SetParent(scrollContent);
			arena.rectTransform.localScale = Vector3.one;
			arena.rectTransform.localPosition = new Vector3(posX, posY, 0);
			arena.rectTransform.anchoredPosition = new Vector3(posX, posY, 0);
			
			arena.Init();
			posX += arena.rectTransform.sizeDelta.x;
		}

		posX += scrollPadding; //ensure scroll room for levels
		// The content width becomes the total width of the arenas, which sets how far the scroll
		// can travel.
		scrollContent.sizeDelta = new Vector2(posX, scrollContent.sizeDelta.y);

		
		//Global scaler
		scrollContent.localScale = scrollContent.localScale *RectTransformAspectScaler.GetScaleForAspectRatio();
		foreach (RectTransform layer in layers) {
			layer.sizeDelta = scrollContent.sizeDelta;
			layer.localPosition = scrollContent.localPosition;

			layer.localScale = layer.localScale *RectTransformAspectScaler.GetScaleForAspectRatio();
		}
	}
	
	public bool IsArenaCrossPromoFullyVisible() {
		return arenaCrossPromo.IsFullyVisible();
	}

	public void SetParenting() {
		foreach (Arena arena in arenas) {
			if (arena != null) arena.SetParenting();
		}
		
		// Moving these last among their siblings draws them over the arena graphics, with
		// imagesAniLevel on top.
		foreach (Image image in imagesAniLevelPoints) {
			image.rectTransform.SetAsLastSibling();
		}
		
		foreach (Image image in imagesAniLevel) {
			image.rectTransform.SetAsLastSibling();
		}
	}
	
	public void UpdateAspect() {
		foreach (Arena arena in arenas) {
			if (arena != null) arena.UpdateAspect();
		}
	}

	public RectTransform GetLayer(int layerIdx) {
		if (layerIdx < layers.Length) {
			return layers[layerIdx];
		} else {
			Debug.Log("WTF ScrollLevels : canvas layer not found - idx=" + layerIdx);
			return null;
		}
	}



	public void SetAlpha(float targetAlpha) {
		alpha = targetAlpha;
		for (int i=0; i<layersCanvasGroup.Length; i++) {
			layersCanvasGroup[i].alpha = targetAlpha;
		}
		// The scroll controller is disabled only at exactly zero alpha, so it stays active until a
		// fade-out finishes.
		scrollController.gameObject.SetActive(targetAlpha != 0);		
	}
	
	public void FadeTo(float targetAlpha, float duration) {
		if (tweenAlpha != null) {
			tweenAlpha.Kill(false);		
			tweenAlpha = null;	
		}	
		// Kills any running fade and starts from the current alpha, so reversing a fade halfway
		// causes no jump.
		tweenAlpha = DOTween.To(SetAlpha, alpha, targetAlpha, duration);
	}
	
	public void FadeIn(float duration = 0.25f) {
		FadeTo(1.0f, duration);
	}
	
	public void FadeOut(float duration = 0.25f) {
		FadeTo(0.0f, duration);
	}
	
	public void StartHighlightNextLevel() {
		StopHighlightNextLevel();
		int highlightArenaNumber;
		int highlightLevelNumber;
		GetHighlightLevel(out highlightArenaNumber, out highlightLevelNumber);
		if (highlightArenaNumber == -1 || highlightLevelNumber == -1) return;
		int arenaNum = highlightArenaNumber;
		// Converts the global level number to its index in the arena: level 8 in arena 2 gives 8 -
		// 1 - 6 = 1.
		int levelNum = highlightLevelNumber - 1 - (highlightArenaNumber-1) * levelsPerArena; //index in this arena 
		RectTransform highlightRect = arenas[arenaNum].levelsTitle[levelNum].rectTransform;
		
		UserInterface.GetInstance().StartHighlighting(highlightRect, 1.5f);
	}

	public void StopHighlightNextLevel() {
		UserInterface.GetInstance().StopHighlighting();
	}
	
	/// <summary>
	/// Only levels in unlocked arenas count; an arena is unlocked when its unlock points are within
	/// Economy.totalPoints or arenas were purchased, and a record of 0 means unfinished. The level
	/// after the last finished one wins if its arena is unlocked, otherwise the first unfinished
	/// level wins; if neither applies, both outputs stay -1.
	/// </summary>
	public void GetHighlightLevel(out int highlightArenaNumber, out int highlightLevelNumber) {
		highlightArenaNumber = -1;
		highlightLevelNumber = -1;
		
		int firstUnfinished = -1;
		int lastFinished = -1;
		
		for (int i=1; i<=Globals.levelsCount; i++) {
			int levelArena = GetArenaNumber(i);
			if (EconomySettings.GetUnlockPointsForArena(levelArena) <= Economy.totalPoints || Economy.arenasPurchased) {
				Economy.LevelData levelData = Economy.GetLevelData(i);
				if (levelData.record == 0 && firstUnfinished == -1) {
					firstUnfinished = i;
				}
				if (levelData.record > 0) {
					lastFinished = i;
				}
			}
		}
		
		if (lastFinished != -1) { //some player progres there - if all levels are unfinished, do not highlight
			//priority is given to the level after last finished one - player may want to "continue" to some advanced, but unfinished level
			int nextLevelAfterLastFinished = lastFinished + 1;
			// Example: with levels 1 to 3 and 5 finished, lastFinished is 5, so level 6 in arena
			// (6-1)/6+1 = 1 is chosen ahead of unfinished level 4.
			int nextLevelArenaAfterLastFinished = (nextLevelAfterLastFinished - 1) / levelsPerArena + 1; //nextlevel is after last arena finished
			if (nextLevelAfterLastFinished <= Globals.levelsCount) {
				if (EconomySettings.GetUnlockPointsForArena(nextLevelArenaAfterLastFinished) <= Economy.totalPoints || Economy.arenasPurchased) {
					highlightArenaNumber = nextLevelArenaAfterLastFinished;
					highlightLevelNumber = nextLevelAfterLastFinished;
					return; //nextLevelAfterLastFinished highlighted
				}
			}
		}
		
		if (firstUnfinished != -1) {  			
			int firstUnfinishedArena = (firstUnfinished - 1) / levelsPerArena + 1;
			if (EconomySettings.GetUnlockPointsForArena(firstUnfinishedArena) <= Economy.totalPoints || Economy.arenasPurchased) {
				highlightArenaNumber = firstUnfinishedArena;
				highlightLevelNumber = firstUnfinished;
				return; //firstUnfinished highlighted
			}
		}
	}

	/// <summary>
	/// Animates points fromPoints to toPoints-1, each popping in from 1.5× scale, 0.2 s apart; 2 to
	/// 5 starts indices 2, 3 and 4 at 0, 0.2 and 0.4 s. toPoints can be at most 5, the number of
	/// positions. isAnimating clears only when the last point's completion path finishes.
	/// </summary>
	public void ShowLevelPoints(int levelNumber, int fromPoints, int toPoints) { 
		isAnimating = true;
		
		Vector2[] pointPositions = { 
			new Vector2(-72, 33), new Vector2(0, 33), new Vector2(72, 33), // 1st row with 3 - bronze, silver, gold
			new Vector2(-36, -32), new Vector2(36, -32) // 2nd row with 2 - free play, time
		};
	
		int levelArenaNumber = GetArenaNumber(levelNumber);
		ArenaLevel arena = arenas[levelArenaNumber] as ArenaLevel;

		Image levelPointsAni = arena.levelsPoints[levelNumber - 1 - (levelArenaNumber-1) * levelsPerArena];
		Text levelLabelAni = arena.levelsTitle[levelNumber - 1 - (levelArenaNumber-1) * levelsPerArena];
		
		levelLabelAni.rectTransform.anchoredPosition = arena.levelsTitleInitialPositions[levelNumber - 1 - (levelArenaNumber - 1) * levelsPerArena];
		
		levelPointsAni.gameObject.SetActive(true);
		levelPointsAni.sprite = SpriteManager.GetInstance().spritePoints[fromPoints];
		
		int soundOffset = 0;
		for (int i = fromPoints; i < toPoints; i++) { //for each point
			bool isLastPoint = (i == toPoints - 1);
			
			//we have 5 images prepared in animation layer to make the jump animation
			Image targetAniImage = imagesAniLevelPoints[i];
			Sprite targetEndSprite = SpriteManager.GetInstance().spritePoints[i + 1];
			
			// Parented to the level's points image so the fixed positions are relative to it.
			targetAniImage.rectTransform.SetParent(levelPointsAni.rectTransform);
			targetAniImage.rectTransform.anchoredPosition = pointPositions[i];
			targetAniImage.rectTransform.localScale = Vector3.one * 1.5f;
			targetAniImage.gameObject.SetActive(true);
			targetAniImage.color = new Color(1, 1, 1, 0);
			
			// Computed per iteration and captured by the lambda: with arena.currentPoints 10 and
			// fromPoints 2, the label shows 11, 12 and 13 as the points appear.
			int arenaCurrentPoints = arena.currentPoints + (i - fromPoints) + 1; //bind a point value with increasing score label

			tweenLevelPoints[i] = targetAniImage.rectTransform.DOScale(Vector3.one, 0.3f)
				.SetEase(Ease.OutCubic)
				.SetDelay(soundOffset * 0.2f)
					.OnStart(() => {
						levelLabelAni.color = Color.white;
						Audio.PlaySoundPoint();
						targetAniImage.color = new Color(1, 1, 1, 1);
						arena.centerUnlockedLabel.text = arenaCurrentPoints.ToString();
					}
					)
					.OnComplete(() => {
						levelPointsAni.sprite = targetEndSprite;
						targetAniImage.gameObject.SetActive(false);

						// Only the last point continues the chain; ending at five points adds the
						// wildcard step before the normal completion.
						if (isLastPoint) {
							if (toPoints == pointsForWildcardLevel) {
								OnShowLastPointComplete(levelNumber);
							} else {
								OnShowLevelPointsComplete(levelNumber);
							}
						}
					}		
				);
	
			soundOffset++;
		}	
	}

	/// <summary>
	/// Shrinks the points image away, then switches the background to the free-play sprite and pops
	/// it and the wildcard from 1.15× to full size; the wildcard's tween ends the sequence.
	/// </summary>
	void OnShowLastPointComplete(int levelNumber) {
		int levelArenaNumber = GetArenaNumber(levelNumber);
		ArenaLevel arena = arenas[levelArenaNumber] as ArenaLevel;
		
		Image levelBg = arena.levelsBg[levelNumber - 1 - (levelArenaNumber - 1) * levelsPerArena];
		Image levelPoints = arena.levelsPoints[levelNumber - 1 - (levelArenaNumber - 1) * levelsPerArena];
		Image levelWildcard = arena.levelsWildcards[levelNumber - 1 - (levelArenaNumber - 1) * levelsPerArena];
		
		levelWildcard.transform.localScale = Vector3.zero;
		levelWildcard.gameObject.SetActive(true);
		
		levelPoints.rectTransform.DOScale(Vector3.zero, 0.3f)
			.SetEase(Ease.InCubic)
			.SetDelay(0)
			.OnComplete(() => {
				levelBg.sprite = SpriteManager.GetInstance().spriteLevelFreePlay;
				levelBg.rectTransform.localScale = Vector3.one * 1.15f;
				levelBg.rectTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutCubic);
				
				levelWildcard.rectTransform.localScale = Vector3.one * 1.15f;
				levelWildcard.rectTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutCubic).OnComplete(() => {
					OnShowLevelPointsComplete(levelNumber);
				});
			}
		);
	}


	/// <summary>
	/// Ends every point animation path: it reruns the arena's UpdateAspect after the reparenting
	/// done for the animation, then clears isAnimating.
	/// </summary>
	void OnShowLevelPointsComplete(int levelNumber) {
		int levelArenaNumber = GetArenaNumber(levelNumber);
		ArenaLevel arena = arenas[levelArenaNumber] as ArenaLevel;
		
		//reinit arenas - new parenting is made for point animation
		arena.UpdateAspect();
		
		isAnimating = false;
	}
	
	
	int GetArenaNumber(int levelNumber) {
		
		// Integer division groups six levels per arena: levels 1 to 6 give 1, and level 7 gives 2.
		int levelArenaNumber = ((levelNumber - 1) / levelsPerArena) + 1;
		return levelArenaNumber;
	}


	public void ShowUnlockArena(int arenaNumber, bool doScroll = true, bool doSound = true) {
		StartCoroutine(ShowUnlockArenaCo(arenaNumber, doScroll, doSound));
	}

	/// <summary>
	/// Optionally scrolls the arena into view and waits. It then switches the arena's centre to the
	/// unlocked look with a score of 0 and pops each level background in turn, 0.1 s apart, with an
	/// optional sound.
	/// </summary>
	IEnumerator ShowUnlockArenaCo(int arenaNumber, bool doScroll, bool doSound) {
		isAnimating = true;
		ArenaLevel arena = arenas[arenaNumber] as ArenaLevel;
		if (doScroll) {
			scrollController.ScrollHorizontalLerpToChild(arena.rectTransform);
			// Two frames pass before isScrolling is polled; the loop then waits until the scroll
			// reports it has stopped.
			yield return null;
			yield return null;
			while (scrollController.isScrolling) {
				yield return null;
			}
		}
		
		yield return null;

		//update graphics
		arena.centerBg.sprite = SpriteManager.GetInstance().spriteArenaUnlocked;
		arena.centerUnlockedLabel.text = "0";
		arena.centerLockedLock.gameObject.SetActive(false);
		arena.centerLockedPoint.gameObject.SetActive(false);
		arena.centerLockedLabel.gameObject.SetActive(false);
		arena.centerUnlockedPoint.gameObject.SetActive(true);
		arena.centerUnlockedLabel.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(0.05f);
		
		for (int i = 0; i < arena.levelsBg.Length; i++) { 
			if (doSound) {
				Audio.PlaySoundUnlockLevel();
			}
			arena.levelsTitle[i].color = new Color(236.0f/255.0f, 217/255.0f, 191/255.0f, 1);
			arena.levelsPoints[i].sprite = SpriteManager.GetInstance().spritePoints[0];
			arena.levelsBg[i].sprite = SpriteManager.GetInstance().spriteLevelUnplayable;
			arena.levelsBg[i].rectTransform.localScale = Vector3.one * 1.15f;
			arena.levelsBg[i].rectTransform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutCubic);
			yield return new WaitForSeconds(0.1f);
		}
		// Cleared only after the last level has popped.
		isAnimating = false;
	}
}
