/// <summary>
/// Reasons the app may go to the background; FromApp shares value 0 with Unknown.
/// </summary>
public enum AppBackgroundReason
{
    Unknown = 0,
    FromApp = Unknown,
    Ad,
    RewardedAd,
    Twitter,
    Facebook,
    SocialOther
}
