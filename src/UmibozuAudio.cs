/*
 * Keeps either the charge sound or the walk sound playing according to uc.isAttacking, and only
 * logs while Health reports damage or death.
 */
using UnityEngine;

public class UmibozuAudio : MonoBehaviour
{
    public AudioSource umibozuWalk;
    public AudioSource umibozuCharge;
    private UmibozuController uc;
    private Rigidbody2D rb;
    private Health hc;
    private AudioSource currentAudio;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        uc = GetComponent<UmibozuController>();
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (hc.isDamaged) {
            Debug.Log("playing damage");
        } else if (hc.isDead) {
            Debug.Log("playing death");
        } else if (uc.isAttacking) {
            // The isPlaying guard stops the clip from restarting each frame. The other sound is
            // not stopped when the state changes, so both can overlap.
            if (!umibozuCharge.isPlaying) {
                umibozuCharge.Play();
            }
        } else {
            if (!umibozuWalk.isPlaying) {
                umibozuWalk.Play();
            }
        }
    }

    void ChangeAudioState(AudioSource newAudio)
    {
        currentAudio.Stop();
        currentAudio = newAudio;
        currentAudio.Play();
    }
}
