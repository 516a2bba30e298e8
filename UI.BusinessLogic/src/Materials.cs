namespace UI.BusinessLogic
{
    /// <summary>
    ///  Materials this shop is familiar with.
    /// </summary>
    public enum Materials
    {
        /// <summary>
        /// User-defined material
        /// </summary>
        Custom,
        /// <summary>
        /// Aluminum 356.0-T6
        /// </summary>
        AluminumAlloy356Pt0,
        /// <summary>
        /// Aluminum Alloy 1100
        /// </summary>
        AluminumAlloy1100,
        /// <summary>
        /// Aluminum Alloy 2011
        /// </summary>
        AluminumAlloy2011,
        /// <summary>
        /// Aluminum Alloy 2024
        /// </summary>
        AluminumAlloy2024,
        /// <summary>
        /// Aluminum Alloy 5086
        /// </summary>
        AluminumAlloy5086,
        /// <summary>
        /// Aluminum Alloy 6061
        /// </summary>
        AluminumAlloy6061,
        /// <summary>
        /// Aluminum Alloy 7075
        /// </summary>
        AluminumAlloy7075,
        /// <summary>
        /// Cast Aluminum
        /// </summary>
        CastAluminum,
        /// <summary>
        /// Cast Iron
        /// </summary>
        CastIron,
        /// <summary>
        /// Concrete
        /// </summary>
        Concrete,
        /// <summary>
        /// Copper C11000
        /// </summary>
        CopperC11000,
        /// <summary>
        /// Copper C17200
        /// </summary>
        CopperC17200,
        /// <summary>
        /// Copper C22000
        /// </summary>
        CopperC22000,
        /// <summary>
        /// Copper C23000
        /// </summary>
        CopperC23000,
        /// <summary>
        /// Copper C26000
        /// </summary>
        CopperC26000,
        /// <summary>
        /// Copper C27000
        /// </summary>
        CopperC27000,
        /// <summary>
        /// Copper C36000
        /// </summary>
        CopperC36000,
        /// <summary>
        /// Copper C51000
        /// </summary>
        CopperC51000,
        /// <summary>
        /// Copper C62300
        /// </summary>
        CopperC62300,
        /// <summary>
        /// Copper C71500
        /// </summary>
        CopperC71500,
        /// <summary>
        /// Copper C93200
        /// </summary>
        CopperC93200,
        /// <summary>
        /// Fiberglass
        /// </summary>
        Fiberglass,
        /// <summary>
        /// Glass
        /// </summary>
        Glass,
        /// <summary>
        /// Granite
        /// </summary>
        Granite,
        /// <summary>
        /// Graphite (Aerospace Grade Carbon Fiber)
        /// </summary>
        GraphiteAeroCarbonFiber,
        /// <summary>
        /// Graphite (Commercial Grade Carbon Fiber)
        /// </summary>
        GraphiteCommCarbonFiber,
        /// <summary>
        /// Inconel 625
        /// </summary>
        Inconel625,
        /// <summary>
        /// Inconel 718
        /// </summary>
        Inconel718,
        /// <summary>
        /// Invar
        /// </summary>
        Invar,
        /// <summary>
        /// Kirksite
        /// </summary>
        Kirksite,
        /// <summary>
        /// Kovar
        /// </summary>
        Kovar,
        /// <summary>
        /// Magnesium Alloy AZ31B
        /// </summary>
        MagnesiumAlloyAz31B,
        /// <summary>
        /// Monel Alloy
        /// </summary>
        MonelAlloy,
        /// <summary>
        /// Nickel 200
        /// </summary>
        Nickel200,
        /// <summary>
        /// Nylon
        /// </summary>
        Nylon,
        /// <summary>
        /// Phosphor Bronze C51000 (Cold Rolled)
        /// </summary>
        PhosphorBronzeColdRolled,
        /// <summary>
        /// Phosphor Bronze C51000 (Spring Temper)
        /// </summary>
        PhosphorBronzeSpringTemper,
        /// <summary>
        /// Polystyrene
        /// </summary>
        Polystyrene,
        /// <summary>
        /// Renshape 350 Blue Board
        /// </summary>
        Ren350Blue,
        /// <summary>
        /// Renshape 450 Brown Board
        /// </summary>
        Ren450Brown,
        /// <summary>
        /// Renshape 460 Brown Board
        /// </summary>
        Ren460Brown,
        /// <summary>
        /// Renshape 470 Light Grey Board
        /// </summary>
        Ren470LtGray,
        /// <summary>
        /// Renshape 540 Light Grey Board
        /// </summary>
        Ren540LtGray,
        /// <summary>
        /// Renshape 550 Cream Board
        /// </summary>
        Ren550Cream,
        /// <summary>
        /// Renshape 560 White Board
        /// </summary>
        Ren560White,
        /// <summary>
        /// Rubber
        /// </summary>
        Rubber,
        /// <summary>
        /// Stainless Steel 304
        /// </summary>
        StainlessAlloy304,
        /// <summary>
        /// Stainless Steel 316
        /// </summary>
        StainlessAlloy316,
        /// <summary>
        /// Stainless Steel 405
        /// </summary>
        StainlessAlloy405,
        /// <summary>
        /// Stainless Steel 440A
        /// </summary>
        StainlessAlloy440A,
        /// <summary>
        /// Stainless Steel 17-4 PH
        /// </summary>
        StainlessAlloy177Ph,
        /// <summary>
        /// Steel A36
        /// </summary>
        SteelAlloyA36,
        /// <summary>
        /// Steel 1020
        /// </summary>
        SteelAlloy1020,
        /// <summary>
        /// Steel 1040
        /// </summary>
        SteelAlloy1040, 
        /// <summary>
        /// Steel 4140
        /// </summary>
        SteelAlloy4140,
        /// <summary>
        /// Steel 4340
        /// </summary>
        SteelAlloy4340,
        /// <summary>
        /// Timber
        /// </summary>
        Timber,
        /// <summary>
        /// Titanium Alloy (Pure)
        /// </summary>
        TitaniumAlloyPure,
        /// <summary>
        /// Titanium Alloy (Ti-5Al-2.5Sn)
        /// </summary>
        TitaniumAlloyTi5Al25Sn,
        /// <summary>
        /// Titanium Alloy (Ti-6Al-4V)
        /// </summary>
        TitaniumAlloyTi6Al4V,
        /// <summary>
        /// Titanium Alloy (Ti-8Mn)
        /// </summary>
        TitaniumAlloyTi8Mn,
        /// <summary>
        /// Yellow Brass
        /// </summary>
        YellowBrass,
        /// <summary>
        /// Zerodur Ec2
        /// </summary>
        ZerodurEc2,
        /// <summary>
        /// Zinc
        /// </summary>
        Zinc,
    }
}
