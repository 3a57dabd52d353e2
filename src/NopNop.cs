/*
 * SayNopNop plays nopnopSound on audioPango and is reached through the static instance set in
 * Start. If audioPango is unset, it logs an error instead.
 */
using UnityEngine;

public class NopNop : MonoBehaviour
{

    public static NopNop instance;

    public AudioSource audioPango;
    public AudioClip nopnopSound;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }



    public void SayNopNop()
    {
        if (audioPango != null)
        {
            audioPango.clip = nopnopSound;
            audioPango.Play();
           
        }
        else
        {
            Debug.LogError("No Audio Source for NopNop");
        }



    }


}
