namespace PolicePatrol2.Core.Managers
{
    /// <summary>
    /// A = static target, B = pursuit, C = gunshot pursuit, D = hidden chase, E = escape; the
    /// Licenses_ values are the driving licence missions.
    /// </summary>
    public enum MissionType
    {
        A, B, C, D, E, F, G, Licenses_A, Licenses_B, Licenses_C, Licenses_D, TimeTrial
    }
}
