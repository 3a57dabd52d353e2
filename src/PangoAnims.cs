/*
 * While switchAnim is set, every 5 seconds the first child's Animator alternates between Static_1
 * and the next of Static_2 to Static_4. The pose's clip plays on audioPango at pitch 1.
 */
using UnityEngine;

public class PangoAnims : MonoBehaviour
{
    public bool switchAnim;
    public float lastTime;
    public float delay = 8f;
    public AudioClip coucou;
    public AudioClip brasCroises;
    public AudioClip montreDoigt; 
    public AudioSource audioPango;

    public bool isStatic;
    private int nbAnim;
    private string path;

    void Start()
    {
        isStatic = true;
        nbAnim = 2;
    }

    /// <summary>
    /// Starting from the state set in Start, the order is Static_1, Static_2, Static_1, Static_3,
    /// Static_1, Static_4, then back to Static_2. Static_1 plays no clip.
    /// </summary>
    void Update()
    {
        if (switchAnim)
        {
            if (Time.time - lastTime > 5f)
            {
                if (isStatic)
                {
                    path = "Static_1";
                }
                else
                {
                    path = "Static_" + nbAnim;
                    nbAnim++;
                    if (nbAnim > 4)
                    {
                        nbAnim = 2;
                    }
                }
                isStatic = !isStatic;

                audioPango.pitch = 1;
                if (path == "Static_2")
                {
                    audioPango.clip = brasCroises;
                    audioPango.Play();
                }
                else if (path == "Static_3")
                {
                    audioPango.clip = coucou;
                    audioPango.Play();
                }
                else if (path == "Static_4")
                {
                    audioPango.clip = montreDoigt;
                    audioPango.Play();
                }

                

                transform.GetChild(0).GetComponent<Animator>().Play(path);


                // The 5 s interval restarts from this swap.
                lastTime = Time.time;
            }
        }
    }
}
