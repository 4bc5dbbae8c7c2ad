/*
 * Holds two public sprite lists, one for towers and one for tower shadows.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetsTowerSpritesManager : MonoBehaviour
{
    public List<Sprite> towerSprites;
    public List<Sprite> towerShadows;


}
