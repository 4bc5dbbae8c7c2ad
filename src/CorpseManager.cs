/*
 * Places a corpse sprite at a random depth with a given scale. Enemy corpses join
 * CombatMapManager's list and wait for FadeCorpses. Soldier corpses fade after one second. Fade
 * only sets the animator's "fade" flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CorpseManager : MonoBehaviour
{
    public Animator decayAnimator;
    public Transform thisCorpse;
    public SpriteRenderer thisSprite;

    public void InitCorpse(Sprite img, float size, bool isEnemy)
    {
        thisSprite.sprite = img;
        // Keeps x and y and picks a random z between 0.01 and 0.5.
        thisCorpse.position = new Vector3(thisCorpse.position.x, thisCorpse.position.y, Random.Range(0.01f, 0.5f));
        thisCorpse.localScale = new Vector3(size, size, 1.0f);

        if (isEnemy)
        {
            CombatMapManager.cmm.corpses.Add(this);
        }
        else
        {
            StartCoroutine(FadeSoldier());
            
        }
    }

    public IEnumerator FadeSoldier()
    {
        yield return new WaitForSeconds(1.0f);
        Fade();

    }

    public void Fade()
    {
        decayAnimator.SetBool("fade", true);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
