/*
 * Shows a corpse sprite where a unit died and starts its decay animation a moment later. Activate
 * sets the sprite, position and scale, then enables the object and starts the fade coroutine.
 * Deactivate hides it again and clears isActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerUnitsCorpse : MonoBehaviour
{

    public Animator decayAnimator;
    public Transform thisCorpse;
    public SpriteRenderer thisSprite;
    public bool isActive;
    
    public void Activate(Sprite img, Vector3 position, bool isSoldier)
    {
        // Corpse creation
        thisSprite.sprite = img;
        // Z is drawn at random between 0.01 and 0.5, so corpses at the same x and y get differing
        // depths.
        thisCorpse.position = new Vector3(position.x, position.y, Random.Range(0.01f, 0.5f));
        if (isSoldier)
        {
            thisCorpse.localScale = new Vector3(9f, 9f, 1f);
        }
        else
        {
            thisCorpse.localScale = new Vector3(8f, 8f, 1f);
        }
        isActive = true;
        gameObject.SetActive(true);

        // Fade
        StartCoroutine(FadeSoldier());
    }

    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    public IEnumerator FadeSoldier()
    {
        // WaitForSeconds counts scaled time, so the fade comes after one second of game time and
        // waits while timeScale is 0; deactivating the object stops this coroutine.
        yield return new WaitForSeconds(1f);
        Fade();
    }

    public void Fade()
    {
        decayAnimator.SetTrigger("fade");
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
