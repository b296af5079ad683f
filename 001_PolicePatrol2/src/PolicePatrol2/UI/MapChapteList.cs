namespace PolicePatrol2.UI
{
    /// <summary>
    /// The map's item lists, for their icon and title. The chapters (police stations A to G, as the
    /// analytics stations) come first, in the chapters' order, as the map casts a chapter index to
    /// this type.
    /// </summary>
    public enum MapChapteList
    {
        KalantariA,
        KalantariB,
        KalantariC,
        KalantariD,
        KalantariE,
        KalantariF,
        KalantariG,
        MiniGame,
        QuizeRahvar,
        QuizeAmoozeshHamegani,
        QuizMavadeMokhadder,
        QuizeOmoomi,
        QuizeReligious,
        QuizeHoosh,
        QuizeHistory,
        FreeRide
    }
}
