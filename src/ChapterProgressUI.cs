/*
 * Empty component: Start and Update do nothing, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterProgressUI : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
