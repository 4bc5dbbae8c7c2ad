/*
 * Moves a thrown net in a quadratic arc from where it started to where the enemy stood at the time
 * of the throw. On arrival it sticks to the enemy's sprite and lowers the enemy's modSpeed by
 * speedMod. When its duration runs out, Detach adds speedMod back and destroys the net.
 * AttachToEnemy must run first, because FixedUpdate relies on the references it stores.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Net : MonoBehaviour
{
    private GameObject enemyTarget;
    private EnemyUnit targetEnemyScript;
    private Transform enemyTransform;
    private Vector3 initPosition;
    private Vector3 enemyPosition;
    private Vector3 tempDir;
    private Transform spriteTransform;
    private Transform netTransform;
    private Transform enemy;
    private SpriteRenderer netSprite;
    private float netDuration;
    private float speedMod;
    private float timer;
    private bool attached = false;
    private MapManager mainMapController;
    private float arcHeightInt;
    private float bulletSpeed;
    private float offsetTime;
    private float timeVal;
    private Transform spriteEnTr;

    /// <summary>
    /// The enemy's position is captured once here, so the net flies to where the enemy was, not to
    /// where it moves afterward.
    /// </summary>
    public void AttachToEnemy(Transform enemy, Transform enemySpriteTransform ,EnemyUnit targetScript, float gameSpeed, float arcHeight, float duration, float speedmod)
    {
        netTransform = this.gameObject.transform;
        initPosition = this.transform.position;
        enemyPosition = enemy.position;
        tempDir = netTransform.position;
        spriteEnTr = enemySpriteTransform;

        netSprite = gameObject.GetComponentInChildren<SpriteRenderer>();
        spriteTransform = netSprite.transform;
        spriteTransform.localPosition = new Vector3(0f, 0f, netTransform.position.y - 5f - 256f);

        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();
        offsetTime = Time.time;
        this.enemy = enemy;
        this.arcHeightInt = arcHeight;
        targetEnemyScript = targetScript;
        timer = netDuration = duration;
        speedMod = speedmod;

        bulletSpeed = 2f;
        arcHeight = 180f;
    }

    /// <summary>
    /// Gives back exactly the speedMod that was subtracted when the net attached.
    /// </summary>
    public void Detach()
    {
        targetEnemyScript.modSpeed += speedMod;
        Destroy(this.transform.gameObject);
    }

    /// <summary>
    /// Quadratic Bezier curve: at t = 0.5 the result is 0.25*p0 + 0.5*c0 + 0.25*p1.
    /// </summary>
    private Vector3 GetQuadraticCoordinates(float t, Vector3 p0, Vector3 c0, Vector3 p1)
    {
        return Mathf.Pow(1f - t, 2f) * p0 + 2f * t * (1f - t) * c0 + Mathf.Pow(t, 2f) * p1;
    }

    private Vector3 middlePoint(Vector3 a, Vector3 b)
    {
        // The control point lies midway between the two points, offset by arcHeightInt in z, which
        // gives the arc its height.
        return new Vector3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f - arcHeightInt);
    }

    private void FixedUpdate()
    {
        if (enemy == null)
        {
            Destroy(this.transform.gameObject);
        }
        else
        {
            if (attached)
            {
                netTransform.position = new Vector3(spriteEnTr.position.x, spriteEnTr.position.y+3f, spriteEnTr.position.z - 0.5f);

                // This countdown keeps running while the game is paused, unlike the flight below.
                timer -= Time.fixedDeltaTime;
                if (timer <= 0)
                {
                    Detach();
                    enabled = false;
                }
            }
            else {
                // The net attaches once it is within 0.3 units of the captured target position.
                if (Vector3.Distance(netTransform.position, enemyPosition) <= 0.3f)
                {
                    netTransform.position = new Vector3(spriteEnTr.position.x, spriteEnTr.position.y , spriteEnTr.position.z);

                    targetEnemyScript.modSpeed -= speedMod;
                    attached = true;

                }
                else
                {
                    if (!SpeedManager._sm.isPaused)
                    {
                        if (timeVal < 1f)
                        {
                            timeVal += Time.fixedDeltaTime;
                        }

                        // With bulletSpeed 2, t reaches 1 after 0.5 s of fixed steps. Lerp clamps
                        // t to 1, so the net then sits on the target point and the distance check
                        // succeeds.
                        Vector3 tPos = GetQuadraticCoordinates(Mathf.Lerp(0, 1f, timeVal * bulletSpeed), initPosition, middlePoint(initPosition, enemyPosition), enemyPosition);

                        // The arc's z is folded into screen y (y - z/2), so the net visibly rises
                        // and falls on the 2D map.
                        netTransform.position = new Vector3(tPos.x, tPos.y - tPos.z / 2);
                        spriteTransform.localPosition = new Vector3(0f, 0f, 0f);
                    }
                }
            }
            
        }
    }

}
