public enum AppBackgroundReason
{
    Unknown = 0,
    Ad,
    RewardedAd,
    Twitter,
    Facebook,
    SocialOther
}
