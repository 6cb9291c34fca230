using Ardalis.SmartEnum;

namespace SystemCard.Base.Enumerations
{
    /// <summary>
    /// The card schemes, valued by their acceptance number. PrinoLin and HeideCard, GardeVex and
    /// KitzAlps are one mandant each under two names.
    /// </summary>
    public sealed class MandantType : SmartEnum<MandantType>
    {
        public static readonly MandantType FenroLin = new("KüstenCard", 23701002);
        public static readonly MandantType FenroLinFlexi = new("KüstenCard Flexi", 23701003);
        public static readonly MandantType HeideCard = new("Heide-Golf-Card", 21379010);
        public static readonly MandantType KitzAlps = new("KitzAlps", 43636301);
        public static readonly MandantType PrinoLin = HeideCard;
        public static readonly MandantType GardeVex = KitzAlps;

        private MandantType(string name, int value) : base(name, value)
        {
        }

        public string Acceptance => Value.ToString();
    }
}
