/// <summary>
/// Visual effect that a tower ability attaches to an enemy, taken from the ability's pool by
/// EffectOnUnit and handed back through Deactivate when the effect ends.
/// </summary>
public interface EffectOfAbility
{
    void Activate(EnemyUnit target, TowerAbilityIDs ID);
    void Deactivate();
}
