/*
 * Reacts to a click or tap on this object's collider by firing the "say" animation trigger and the
 * "duck" sound, then adds one to the saved tap count. ready blocks further taps for 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class z_Duck : MonoBehaviour
{
    Animator anim;
    bool ready = true;
    void Start()
    {
        anim = GetComponent<Animator>();
    }
    void OnMouseDown()
    {
        if (ready)
        {
            ready = false;
            anim.SetTrigger("say");
            AkSoundEngine.PostEvent("duck", gameObject);
            StartCoroutine("Cooldown");
            int numberOfTaps = PlayerPrefs.GetInt("duck");
            PlayerPrefs.SetInt("duck", numberOfTaps + 1);
        }
    }
    IEnumerator Cooldown()
    {
        yield return new WaitForSeconds(0.5f);
        ready = true;
    }
}
