// Rarity of a dressing-room page of suits (its colour, price and random chance: SuitsRarityData).
public enum SuitCategory
{
    Common,
    Rare,
    Epic,
    Legendary
}
