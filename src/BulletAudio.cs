/*
 * Starts the assigned inAir sound once when the object is created.
 */
using UnityEngine;

public class BulletAudio : MonoBehaviour
{
    public AudioSource inAir;
    void Start()
    {
        inAir.Play();
    }

}
