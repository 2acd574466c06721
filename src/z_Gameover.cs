/*
 * Caches its object's Animator in Start for other scripts to drive.
 */
using UnityEngine;

public class z_Gameover : MonoBehaviour
{
    [HideInInspector]
    public Animator anim;
    void Start()
    {
        anim = GetComponent<Animator>();
    }
}
