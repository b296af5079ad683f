namespace PolicePatrol2
{
    /// <summary>
    /// The kind of item a level-and-gem unlock popup is for.
    /// </summary>
    public enum UnlockItem
    {
        Vehicle, Gun
    }
}
