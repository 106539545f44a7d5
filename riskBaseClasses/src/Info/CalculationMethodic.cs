namespace rsk.Info
{
    /// <summary>
    /// The calculation method of a model, as rskCalculation.getCalculationMethodic returns it. The
    /// code names each method in several ways; every other name is an alias of the value it means.
    /// </summary>
    public enum CalculationMethodic
    {
        /// <summary>Common (public) buildings, the 2009 method; also the default.</summary>
        Methodic_2009 = 0,
        CommonBuildings = Methodic_2009,
        CommonBuilding = Methodic_2009,
        CB = Methodic_2009,
        UNIVERSAL = Methodic_2009,
        LIND = Methodic_2009,
        VELBELIA = Methodic_2009,
        VELBELIAExp = Methodic_2009,

        /// <summary>Industrial buildings, the 2012 method.</summary>
        Methodic_2012 = 1,
        IndustrialBuildings = Methodic_2012,
        IndustrialBuilding = Methodic_2012,
        IndustrialProcessing = Methodic_2012,
        IB = Methodic_2012,
        INDUSTRIAL_BUILDINGS = Methodic_2012,
        Industrial = Methodic_2012,
        EMERCOM = Methodic_2012,
        vniiPo = Methodic_2012,
        Medium = Methodic_2012,
        IndustrialMethodic_NEW = Methodic_2012,

        /// <summary>Buildings of functional fire-hazard class F1.1.</summary>
        F11 = 2,
        BuildingsF11 = F11,
        BUILDINGS_F11 = F11,
        F1 = F11,
        LIND_ASSYU2 = F11,

        // Methods that getCalculationMethodic does not return.
        SP = 3,
        SPH = 4,
        GOST_10888_2020 = 5,
        Methodics = 6,
    }
}
