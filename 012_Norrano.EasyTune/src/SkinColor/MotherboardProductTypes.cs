namespace Norrano.SkinColor
{
    /// <summary>
    /// The product lines whose look the programs take on; Default is the plain look.
    /// </summary>
    public enum MotherboardProductTypes
    {
        Default,
        EasyTune5_Series,
        G1Sniper,
        G1SniperX,
        IsXLiteUnit,
        IsNewXLiteUnit,
        IsSelteviaUnit,
        IsGamingUnit,
        Norrano_Basic,
        Norrano_Performance,
        Norrano_Gaming_Performance,
        Norrano_Aorus_Performance
    }
}
