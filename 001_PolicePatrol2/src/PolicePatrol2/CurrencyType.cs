namespace PolicePatrol2
{
    /// <summary>
    /// The currency a reward pays in.
    /// </summary>
    public enum CurrencyType
    {
        Coin, Gem
    }
}
