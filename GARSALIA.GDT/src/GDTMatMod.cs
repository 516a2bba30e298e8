namespace GARSALIA.GDT
{    
    [System.Serializable]
    public enum GDTMatMod
    {
        None,
        /// <summary>
        /// Kept so older stored values still map, but marked obsolete for new code.
        /// </summary>
        [System.Obsolete]
        RFS,
        MMC,
        LMC,
        // Values older files may hold; reset on load.
        MMB,
        Max,
        Maximum,
        NoChange
    }  
}
