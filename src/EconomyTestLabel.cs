/*
 * Drives a debug UI Text that each frame shows the Economy lives count and formatted prices for
 * three lives packs. Its public methods forward share, purchase and ad requests to Economy. It
 * listens for purchase results from Start until destroyed and logs each one.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class EconomyTestLabel : MonoBehaviour {

	private Text text;
	private string header;
	
	private void Awake()
	{
		text = GetComponent<Text>();
	}
	
	private IEnumerator Start()
	{
		// Removed again in OnDestroy; removing a new delegate instance works because delegates
		// with the same target and method compare equal.
		Economy.PurchaseFinishedEvent += new Economy.PurchaseFinishedEventHandler( PuchaseFinished );
		yield return new WaitForSeconds(5.0f);
	}
	
	private void OnDestroy()
	{
		Economy.PurchaseFinishedEvent -= new Economy.PurchaseFinishedEventHandler( PuchaseFinished );
	}
	
	private void Update()
	{
		UpdateHeader( 0 );
		// The header goes first because UpdateLabel reads the header field.
		UpdateLabel();
	}
	
	private void UpdateHeader( int livesDelta )
	{
		header = "Lives  = " + Economy.lives;
	}
	
	private void UpdateLabel()
	{
		if( text != null )
		{
			string str = header + "\n";
			
			str += Economy.GetFormattedPriceForProduct( IAPManager.ProductIds.LivesPack1 ) + "\n";
			str += Economy.GetFormattedPriceForProduct( IAPManager.ProductIds.LivesPack2 ) + "\n";
			str += Economy.GetFormattedPriceForProduct( IAPManager.ProductIds.LivesPack3 ) + "\n";
			
			text.text = str;
		}
	}
	
	public void PostToFB()
	{
		Debug.Log( "FB available = " + Economy.isFacebookAvailable );
		Economy.Share( SocialManager.SharePlatform.Facebook, true, String.Empty );
	}
	
	public void PostToTwitter()
	{
		Economy.Share( SocialManager.SharePlatform.Twitter, true, String.Empty );
	}
	
	public void PostToOther()
	{
		Economy.Share( SocialManager.SharePlatform.Other, true, String.Empty );
	}
	
	public void BuyLives( int lives )
	{		
		// The int is cast straight to the product enum, so the value passed must match one of its
		// underlying values.
		Economy.PurchaseProduct( (IAPManager.ProductIds)(lives) );
	}
	
	private void PuchaseFinished( bool result )
	{
		Debug.Log( "purchase finished " + result );
	}
	
	public void ShowInterstitialAd()
	{
		Economy.ShowAd( AdManager.AdLocationName.BackToMenu );
	}
	
	public void ShowRewardedAd()
	{
		if( Economy.isRewardedAdAvailable )
			Economy.ShowRewardedAd();
	}
}
