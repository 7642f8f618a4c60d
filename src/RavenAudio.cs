using UnityEngine;

public class RavenAudio : MonoBehaviour
{
    public AudioSource ravenFly;
    private RavenController rc;
    // Start is called before the first frame update
    void Start()
    {
        rc = GetComponent<RavenController>();
    }

    // Update is called once per frame
    void Update()
    {
        // Restarts the flying sound whenever it ends, looping it for the raven's lifetime.
        if (!ravenFly.isPlaying) {
            ravenFly.Play();
        }
    }
}
