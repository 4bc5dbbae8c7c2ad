/// <summary>
/// Imported with "using static" by SelectionManager; none of its members are used there.
/// </summary>
public static class EnemyEntity
{
}
