/*
 * Plays a hit sound whose loudness grows with how sharply the body's motion changes, on collisions
 * and, optionally, on changes in spin.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public AudioClip soundHit;
    private AudioSource soundSource;
    public bool angularVelocitySound;
    
    private new Rigidbody rigidbody;
    private Vector3 prevVelocity = Vector3.zero;
    private Vector3 prevAngularVelocity = Vector3.zero;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();

        soundSource = gameObject.GetComponent<AudioSource>();
        if (soundSource == null)
        {
            soundSource = gameObject.AddComponent<AudioSource>();
        }
        soundSource.clip = soundHit;
        soundSource.loop = false;
        soundSource.rolloffMode = AudioRolloffMode.Linear;
        // Linear falloff to silence at 30 units.
        soundSource.maxDistance = 30f;
        soundSource.dopplerLevel = 0.1f;
    }

    private void OnCollisionEnter()
    {
        // Compares against the velocity saved at the last FixedUpdate; a change of 10 units per
        // second gives volume 0.2.
        float vol = (rigidbody.velocity - prevVelocity).magnitude * 0.02f;
        Audio.PlayShotSound(soundHit, vol, soundSource);
    }

    void FixedUpdate()
    {
        if(angularVelocitySound)
        {
            float speedChange = (rigidbody.angularVelocity - prevAngularVelocity).magnitude;
            // Only spin changes above 0.8 radians per second make a sound; a change of 2 gives
            // volume 1.
            if (speedChange > 0.8f)
            {
                float vol = speedChange * 0.5f;
                Audio.PlayShotSound(soundHit, vol, soundSource);
            }
        }

        prevVelocity = rigidbody.velocity;
        prevAngularVelocity = rigidbody.angularVelocity;
    }
}
