using System.Collections.Generic;

public static class EconomySettings
{	
	public static int maxLives = 9999;
	public static int maxWildcards = 999;
	
	//Number of lives gained from the timer
	public static int livesFromTimer = 1;
	
	//Number of lives new players get when they first open the app
	public static int startingLives = 100;
	public static int startingWildcards = 5;
	
	//Number of lives left before player receives a bonus
	public static int lowLivesAmount = 20;
	
	//Number of lives players get for setting a highscore
	public static int livesForRecord = 5;
	
	//Number of WildCard Cost to unlock Puzzle
	public static int wildcardsForArenaUnlock = 1;
	
	//Number of lives player gets for purchasing unlock puzzles
	public static int livesBonusForUnlockPurchase = 300;
	public static int wildcardsBonusForUnlockPurchase = 0;
	
	//Number of lives player gets for purchasing the remove ads option
	public static int livesBonusForRemoveAdPurchase = 50;
	public static int wildcardsBonusForRemoveAdPurchase = 0;
	
	//Game balanced target times
	public static Dictionary<int, float[]> timesForLevel = new Dictionary<int,float[]>
	{
		{ 1, new float[] { 31f, 24f, 18f, 12f, 9f} },
		{ 2, new float[] { 66f, 52f, 37f, 25f, 18f} },
		{ 3, new float[] { 121f, 91f, 60f, 35f, 20f} },
		{ 4, new float[] { 113f, 86f, 58f, 36f, 22f} },
		{ 5, new float[] { 166f, 123f, 81f, 45f, 24f} },
		{ 6, new float[] { 199f, 150f, 100f, 59f, 34f} },
		{ 7, new float[] { 163f, 126f, 88f, 57f, 38f} },
		{ 8, new float[] { 182f, 139f, 96f, 60f, 38f} },
		{ 9, new float[] { 162f, 127f, 91f, 62f, 44f} },
		{ 10, new float[] { 146f, 115f, 83f, 57f, 41f} },
		{ 11, new float[] { 176f, 139f, 101f, 70f, 51f} },
		{ 12, new float[] { 147f, 115f, 83f, 56f, 40f} },
		{ 13, new float[] { 210f, 164f, 117f, 78f, 55f} },
		{ 14, new float[] { 172f, 133f, 95f, 62f, 43f} },
		{ 15, new float[] { 125f, 100f, 74f, 53f, 40f} },
		{ 16, new float[] { 149f, 119f, 90f, 65f, 50f} },
		{ 17, new float[] { 173f, 134f, 96f, 63f, 44f} },
		{ 18, new float[] { 187f, 143f, 99f, 62f, 40f} },
		{ 19, new float[] { 95f, 75f, 55f, 38f, 28f} },
		{ 20, new float[] { 98f, 79f, 60f, 44f, 34f} },
		{ 21, new float[] { 171f, 132f, 92f, 60f, 40f} },
		{ 22, new float[] { 160f, 122f, 84f, 52f, 33f} },
		{ 23, new float[] { 205f, 156f, 107f, 66f, 42f} },
		{ 24, new float[] { 170f, 133f, 95f, 64f, 45f} },
		{ 25, new float[] { 154f, 123f, 93f, 67f, 52f} },
		{ 26, new float[] { 191f, 149f, 108f, 73f, 52f} },
		{ 27, new float[] { 198f, 153f, 108f, 71f, 48f} },
		{ 28, new float[] { 196f, 154f, 112f, 77f, 56f} },
		{ 29, new float[] { 296f, 231f, 166f, 112f, 79f} },
		{ 30, new float[] { 294f, 230f, 167f, 114f, 82f} },
		{ 31, new float[] { 239f, 184f, 129f, 83f, 55f} },
		{ 32, new float[] { 261f, 200f, 139f, 88f, 58f} },
		{ 33, new float[] { 442f, 340f, 238f, 153f, 102f} },
		{ 34, new float[] { 434f, 336f, 238f, 157f, 108f} },
		{ 35, new float[] { 276f, 218f, 159f, 110f, 81f} },
		{ 36, new float[] { 329f, 253f, 177f, 113f, 75f} },
		{ 37, new float[] { 211f, 162f, 112f, 71f, 46f} },
		{ 38, new float[] { 321f, 247f, 173f, 111f, 74f} },
		{ 39, new float[] { 317f, 246f, 175f, 116f, 81f} },
		{ 40, new float[] { 477f, 358f, 238f, 139f, 79f} },
		{ 41, new float[] { 319f, 245f, 170f, 108f, 71f} },
		{ 42, new float[] { 204f, 159f, 114f, 77f, 54f} },
		{ 43, new float[] { 336f, 260f, 185f, 122f, 84f} },
		{ 44, new float[] { 307f, 238f, 169f, 112f, 77f} },
		{ 45, new float[] { 269f, 208f, 148f, 97f, 67f} },
		{ 46, new float[] { 362f, 280f, 199f, 131f, 90f} },
		{ 47, new float[] { 336f, 260f, 185f, 122f, 84f} },
		{ 48, new float[] { 374f, 290f, 206f, 136f, 94f} },
		{ 49, new float[] { 264f, 205f, 145f, 96f, 66f} },
		{ 50, new float[] { 308f, 239f, 169f, 112f, 77f} },
		{ 51, new float[] { 352f, 273f, 194f, 128f, 88f} },
		{ 52, new float[] { 286f, 222f, 158f, 104f, 72f} },
		{ 53, new float[] { 242f, 188f, 133f, 88f, 61f} },
		{ 54, new float[] { 220f, 171f, 121f, 80f, 55f} }
	};
	
	//Number of target times for each level
	public static int timesCountForEachLevel = 5;
	
	//Number of points to get for each time
	public static int maxPointsForLevel = 5;
	public const int MAX_POINTS = 5;
	
	//Points needed to unlock each arena
	public static Dictionary<int, int> arenaUnlockValues = new Dictionary<int, int>
	{
		{ 1, 0 },
		{ 2, 15 },
		{ 3, 30 },
		{ 4, 60 },
		{ 5, 90 },
		{ 6, 120 },
		{ 7, 160 },
		{ 8, 190 },
		{ 9, 220 },
		{ 10, 250 }
	};
	
	public static int GetUnlockPointsForArena( int arenaNumber )
	{
		if( !arenaUnlockValues.ContainsKey( arenaNumber ) )
			return -1;
		
		return arenaUnlockValues[arenaNumber];
	}
}
