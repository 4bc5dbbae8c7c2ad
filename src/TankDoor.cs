/*
 * Passes door events to the owning Tank's doorOpen flag, and asks the unit's active ability, if
 * there is one, to deploy troops.
 */
using UnityEngine;

public class TankDoor : MonoBehaviour
{
    public Tank _tank;

    public void SetDoorOpen()
    {
        _tank.doorOpen = true;
    }
    public void SetDoorClosed()
    {
        _tank.doorOpen = false;
    }

    public void SpawnSoldier()
    {
        if(_tank.thisEnemy.activeAbility != null)
            _tank.thisEnemy.activeAbility.DeployTroops();
    }
}
