namespace SOLNONEX.Firearm.Enums
{
    /// <summary>
    /// The question banks: collectors' permit, PZSS sport patent, PZŁ hunting, PPP security staff
    /// and PS range officer.
    /// </summary>
    public enum TestKindType
    {
        Collectors,
        PZSS,
        PZL,
        PPP,
        PS
    }
}
