using UnityEngine;

//Subsidiary class for animation state
public class BombardierActionsManager : MonoBehaviour
{
    //Reference to manager
    public BombardierManager _manager;

    //Taking off
    public void TakeOffCompleted()
    {
        _manager.InflationCompleted();
    }

    //Landing
    public void LandingCompleted()
    {
        _manager.LandingCompleted();
    }

    /// <summary>
    /// Landing event that resets the sprite depth; the flying counterpart does nothing.
    /// </summary>
    public void SpriteDepthLanded()
    {
        _manager.SpritePosition();
    }

    public void SpriteDepthFlying()
    {
    }

    //CRASHING
    public void CrashCompleted()
    {
        _manager.CrashCompleted();
    }
}
