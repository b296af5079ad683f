namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// The shooting animation an enemy character plays.
    /// </summary>
    public enum EnemyShotType
    {
        A, B, C, D
    }
}
