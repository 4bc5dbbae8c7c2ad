using UnityEngine;

public class CatapultActions : MonoBehaviour
{
    public ArtilleryManager manager;
    
    /// <summary>
    /// When clockWise is false, PointA starts the turn and PointB ends it. When it is true, the
    /// roles swap, so each direction starts at one point and stops at the other.
    /// </summary>
    public void PointA(int position) // Posição dos mastros abaixados
    {
        if (!manager.clockWise)
        {
            StartRotation();
        }
        else
        {
            PositionReached(position);
        }
            
    } 
    public void PointB(int position) // Posição dos mastros levantados
    {
        if (!manager.clockWise)
        {
            PositionReached(position);
        }
        else
        {
            StartRotation();
        }            
    } 
    public void StartRotation() // Chamada quando os mastros começam a levantar
    {
    } 

    void PositionReached(int position) // Direção final é deifnida
    {
        
        // facingDirection is set before manager.PositionReached runs, so that call sees the new
        // direction.
        manager.facingDirection = position;
        manager.PositionReached();
    }

    void ShotDone() // Chamado quando o tiro de artilharia termina
    {
        // Reload runs before artilleryShooting is cleared. The state only returns to Ready later,
        // in ReloadDone.
        manager.Reload();
        manager.tower.artilleryShooting = false;
    }

    void Fire() // Fire the shot
    {
        manager.tower.ShootArtillery();
    }

    void ReloadDone() // Chamado quando os mastros terminam de abaixar
    {
        manager.state = ArtilleryManager.TowerState.Ready;
    }

    void PreRotation() // Chamado quando a anima´cap de girar j'a come;ou
    {

    }

    public void PlayShootingSound()
    {
        // This matches the exact towerName text. Any other name plays no sound.
        switch (manager.tower.towerName)
        {
            case "Catapult":
                AudioController.Play("CatapultShot", manager.transform);
                break;
            case "Ballista":
                AudioController.Play("BallistaShot", manager.transform);
                break;
            case "Repeating Ballista":
                AudioController.Play("RepBallistaShot", manager.transform);
                break;
            case "Cannon":
                AudioController.Play("CannonShot", manager.transform);
                break;
            case "Bombard":
                AudioController.Play("BombardShot", manager.transform);
                break;

        }
    }
}
