namespace GARSALIA.GDT
{
    /// <summary>
    /// Enumerates the evaluation methods a check can be given, as named values.
    /// </summary>
    public enum GDTEvaluationMethods
    {
        ASME1994, ASME2009, ISO1983, ISO2004, ISO2012,
        Direct, LSQ, MinimumZone, GoodBadInfo, ISO14405_1_specified, MaximumMaterialCondition, Crossing
    }       
}
