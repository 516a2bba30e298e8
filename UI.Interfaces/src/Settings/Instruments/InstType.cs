namespace UI.Interfaces.Settings.Instruments
{
    /// <summary>
    /// Kind of instrument. An add-in's category is the member whose name equals the "Class" attribute
    /// of its entry in the instrument catalogue (InstrumentAddInInfo), Other when none does.
    /// </summary>
    public enum InstType
    {
        Other,
        TRACKER,
        CMM,
        PHOTOGRAMMETRY,
        ROOMSCANNER,
        ALRINOR_AT930,
        LaserTracker = TRACKER,
        Scanner = ROOMSCANNER,
        MobileCmm = CMM,
        RCMM = 9,
        VisionCMM,
        Opt
    }
}
