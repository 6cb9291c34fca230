using SystemCard.Base.Classes;

namespace Terminal.Services
{
    /// <summary>
    /// The card data in a block's text: country code at digits 4-7, acceptance at 8-15, card
    /// number at 16-23.
    /// </summary>
    public static class CardBlock
    {
        public static CardMetaData? ToCardMetaData(string? block, int clubId)
        {
            block = block?.Trim();
            if (block == null || block.Length < 24 || !block.Substring(4, 20).All(char.IsDigit))
                return null;
            return new CardMetaData
            {
                CountryCode = block.Substring(4, 4),
                Acceptance = block.Substring(8, 8),
                CardNumber = block.Substring(16, 8),
                ClubId = clubId
            };
        }
    }
}
