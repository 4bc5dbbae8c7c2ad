/*
 * Drives the castle: InitHQ marks its footprint as built wall in GridManager.gm.grid and records
 * the cells in MapManager.mm, then enemies reaching it go through CollisionWithEnemy and
 * EnemyImpact, which lower MapManager.mm.currentCastleHealth, update the health bar and remove the
 * enemy. HQHit applies flat damage under the same health rules. Once health falls to half of
 * castleHealth, the first hit swaps in the damaged sprite through HQDamaged and later hits only
 * play TakeHit effects.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using EZCameraShake;


public class HeadQuarter : MonoBehaviour
{
    public HQ hqType;
    public GameObject spikes;
    public bool hasSpikes;
    public bool isDamaged;
    public int spikesDamage;
    public GameObject shootingModules;
    public GameObject visuals;
    public GameObject builtSprite;
    public GameObject builtSnowOverlay;
    public GameObject damagedSprite;
    public GameObject damagedSnowOverlay;
    public GameObject grass;
    public GameObject snow;
    public ParticleSystem p_1;
    public ParticleSystem p_2;
    public ParticleSystem p_3;
    public int width;
    public int height;

    public void Winter()
    {

        builtSnowOverlay.SetActive(true);
        damagedSnowOverlay.SetActive(true);
        grass.SetActive(false);
        snow.SetActive(true);

    }

    public void InitHQ(int[] gridPos, HQ type)
    {
        // Both lists are replaced on every call, so the castle cells are rebuilt from scratch and
        // the tent list starts empty.
        MapManager.mm.castleCellGrids = new List<CellGrid>();
        MapManager.mm.tentCellGrids = new List<CellGrid>();

        // The footprint covers rows gridPos[0]-height to gridPos[0]+height-1 and columns
        // gridPos[1]-width+1 to gridPos[1]+width, clamped to 0..64: at (10, 20) with height 2 and
        // width 3 that is rows 8 to 11 and columns 18 to 23, 24 cells.
        int startX = Mathf.Clamp((gridPos[0]) - height, 0, 64);
        int startY = Mathf.Clamp((gridPos[1]) - width + 1, 0, 64);
        int endX = Mathf.Clamp((gridPos[0]) + height - 1, 0, 64);
        int endY = Mathf.Clamp((gridPos[1]) + width, 0, 64);

        for (int i = startX; i <= endX; i++)
        {
            for (int j = startY; j <= endY; j++)
            {
                GridManager.gm.grid[i, j] = (int)GridPosition.WALL_BUILT;
                // CellGrid receives j first and i second, the reverse of the grid's index order.
                MapManager.mm.castleCellGrids.Add(new CellGrid(j, i, (int)GridPosition.WALL_BUILT));
            }
        }

        isDamaged = false;

        SpritesDepthPosition();

        // The snow source is chosen in order: arcade map info when an arcade manager exists, else
        // Difficulty.diff when no campaign runs, else the battle modifiers.
        if (ArcadeManager._manager != null)
        {
            if(ArcadeManager._manager.mapInfo.hasSnow == true)
            {
                Winter();
            }            
        }
        else if(CampaignManager.campaign == null)
        {
            if(Difficulty.diff.hasSnow == true)
            {
                Winter();
            }
            
        }
        else
        {
            if (BattleModifiersManager._bmm.hasSnow == true)
            {                
                Winter();
            }
        }
    }

    /// <summary>
    /// Changes the depth of the sprites to the correct place considering the perspective
    /// </summary>
    public void SpritesDepthPosition()
    {
        // Depth is minus twice the cell GridManager.gm.GetCellByY returns for the castle's y,
        // minus 10: cell 5 gives z = -20.
        visuals.transform.localPosition = new Vector3(0, visuals.transform.localPosition.y, -GridManager.gm.GetCellByY(transform.position.y) * 2 - 10);
    }

    public void TakeHit()
    {
        if (GameSettings.settings.GetCamshake())
        {
            CameraShaker.Instance.ShakeOnce(1, 10f, 0.2f, 2.2f);
        }
        // Random.Range with ints excludes the upper bound, so values 0 to 9 are drawn and 0 to 5
        // pass, a 60% chance, drawn separately for each particle system.
        if (p_2 != null && UnityEngine.Random.Range(0, 10) <= 5)
        {
            p_2.Play();
        }

        if (p_3 != null && UnityEngine.Random.Range(0, 10) <= 5)
        {
            p_3.Play();
        }
    }

    /// <summary>
    /// Plays the animation of the damaged castle
    /// </summary>
    public void HQDamaged()
    {
        AudioController.Play("StoneTowerCollapse", transform);
        isDamaged = true;
        if (GameSettings.settings.GetCamshake())
        {
            CameraShaker.Instance.ShakeOnce(5f, 18f, 0.2f, 2.2f);
        }

        builtSprite.SetActive(false);
        damagedSprite.SetActive(true);

        if (p_1 != null)
        {
            p_1.Play();
        }

        if (p_2 != null)
        {
            p_2.Play();
        }

        if (p_3 != null)
        {
            p_3.Play();
        }
    }

    /// <summary>
    /// Activates and removes the spikes
    /// </summary>
    /// <param name="val">True to activate - False to desativate</param>
    public void ActivateSpikes(bool val)
    {
        if (spikes != null)
        {
            spikes.SetActive(val);
            hasSpikes = val;
        }
    }

    /// <summary>
    /// Activates and removes the shooting towers
    /// </summary>
    /// <param name="val">True to activate - False to desativate</param>
    public void ActivateShootingTowers(bool val)
    {
        if (shootingModules != null)
        {
            shootingModules.SetActive(val);
        }
    }

    public void CollisionWithEnemy(EnemyUnit enemy)
    {
        if (!hasSpikes) //Without spikes or other modules the enemy is destroyed and the castle takes damage
        {
            EnemyImpact(enemy);
        }
        else //With spikes take some damege (walker enemies)
        {
            if (enemy.unitType == 'F') //Spikes cannot attack flying enemies
            {
                EnemyImpact(enemy);
            }
            else
            {
                // Spikes damage the walker first; the castle impact follows only when DealDamage
                // returns true.
                if (enemy.DealDamage(spikesDamage, 0, 0))
                {
                    EnemyImpact(enemy);
                }
            }

        }
    }

    public void EnemyImpact(EnemyUnit enemy)
    {
        if (enemy != null)
        {
            if (enemy.hasCastleHitAbilities)
            {
                foreach (EnemyUnitAbility ac in enemy.onCastleHitAbilities)
                {
                    ac.ActivateAbility();
                }
            }

            // ThorMode skips the health loss and bar update, but the effects and enemy removal
            // below still happen.
            if (MapManager.mm.ThorMode == false)
            {
                if (ArcadeTechManager._atm == null)
                {
                    // Damage is rounded up after subtracting the armor bonus: unitDamage 7 with
                    // bonus 2.5 takes ceil(4.5) = 5 health. The arcade tech manager's bonus is
                    // used instead whenever it exists.
                    MapManager.mm.currentCastleHealth -= Mathf.CeilToInt(enemy.unitDamage - TechnologyManager.techCtrl.CastleArmorBonus());
                }
                else
                {
                    MapManager.mm.currentCastleHealth -= Mathf.CeilToInt(enemy.unitDamage - ArcadeTechManager._atm.CastleArmorBonus());
                }


                GUIManager.GUIMain.lowerRightUI.UpdateHealthBar((float)MapManager.mm.currentCastleHealth / (float)MapManager.mm.castleHealth);
            }

            // With castleHealth 100 the threshold is 50; isDamaged makes HQDamaged run only on the
            // first hit at or below it.
            if (MapManager.mm.currentCastleHealth <= MapManager.mm.castleHealth / 2)
            {
                if (!isDamaged)
                {
                    HQDamaged();
                }
                else
                {
                    TakeHit();
                }
            }
            else
            {
                TakeHit();
            }

            // Marking the enemy dead before removing it lets per-frame isDead checks, such as the
            // fire effect's, stop acting on it.
            enemy.isDead = true;

            // Gliders and Sappers are finished through their own Explosion and Die calls instead
            // of being destroyed directly here.
            if(enemy.unitName == "Glider")
            {
                enemy.gliderScript.Explosion();
            }
            else if (enemy.unitName == "Sapper")
            {
                    enemy.Die();
            }
            else 
            {
                Destroy(enemy.gameObject);
            }
        }
    }

    public void HQHit(int damage)
    {
        if (MapManager.mm.ThorMode == false)
        {
            // Unlike EnemyImpact, this hit takes the damage as given, with no armor bonus or
            // rounding.
            MapManager.mm.currentCastleHealth -= damage;
            GUIManager.GUIMain.lowerRightUI.UpdateHealthBar((float)MapManager.mm.currentCastleHealth / (float)MapManager.mm.castleHealth);
        }

        if (MapManager.mm.currentCastleHealth <= MapManager.mm.castleHealth / 2)
        {
            if (!isDamaged)
            {
                HQDamaged();
            }
            else
            {
                TakeHit();
            }
        }
        else
        {
            TakeHit();
        }
    }
}
