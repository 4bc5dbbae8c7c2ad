/*
 * Keeps a single scene instance that collects the trees and rocks under it and switches them on or
 * off together. The instance claims the static pm when the awaken event fires, or through
 * AwakeDynamically for objects created at runtime, and any second instance destroys its own
 * object. When the init event fires it enables itself and starts two coroutines. Each waits one
 * frame, then gathers child Tree or Rock components into its list and calls Init on each.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Vectrosity;

public class PropsManager : MonoBehaviour
{
    public static PropsManager pm;
    public List<Tree> trees;
    public List<Rock> rocks;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // Singleton
        if (pm == null)
        {
            pm = this;
        }
        else if (pm != this)
        {
            Destroy(this.gameObject);
        }

    }

    // Needed for dynamic levels (dynamically created objects)
    public void AwakeDynamically()
    {
        // Singleton
        if (pm == null)
        {
            pm = this;
        }
        else if (pm != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        // Starting
        this.gameObject.SetActive(true);
        StartCoroutine(InitTrees());
        StartCoroutine(InitRocks());
    }

    // Trees
    public IEnumerator InitTrees()
    {
        // Children are gathered one frame after InitCall, so until both coroutines have run the
        // trees and rocks lists can still be null and ToggleProps must not be called.
        yield return null;
        
        Tree[] temp = this.gameObject.GetComponentsInChildren<Tree>();
        trees = new List<Tree>();
        foreach (Tree tree in temp)
        {
            trees.Add(tree);
            tree.Init();
        }
    }

    // Rocks
    public IEnumerator InitRocks()
    {
        yield return null;
        
        Rock[] temp = this.gameObject.GetComponentsInChildren<Rock>();
        rocks = new List<Rock>();
        foreach (Rock rock in temp)
        {
            rocks.Add(rock);
            rock.Init();
        }
    }

    public void ToggleProps(bool value)
    {
        foreach (Tree tree in trees)
        {
            // The null check skips props destroyed since they were collected, as Unity reports
            // destroyed objects as null.
            if (tree != null)
            {
                tree.Toggle(value);
            }
        }

        foreach (Rock rock in rocks)
        {
            if (rock != null)
            {
                rock.Toggle(value);
            }
        }
    }

    public void PauseRivers()
    {
    }

    public void UnPauseRivers()
    {
    }
}
