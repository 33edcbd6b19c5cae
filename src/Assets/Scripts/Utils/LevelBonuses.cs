// Bonuses found during the current level run (Level.Bonuses)
public class LevelBonuses
{
    public bool FoundKey;
}
