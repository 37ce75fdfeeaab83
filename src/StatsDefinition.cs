/// <summary>
/// Indexes of CharacterStats.stats, in the order of CharacterStats' constructor.
/// </summary>
public enum StatsDefinition
{
    POW,
    TOUGH,
    SPD,
    HP
}
