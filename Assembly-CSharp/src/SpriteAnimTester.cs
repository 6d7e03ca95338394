/*
 * Test harness for SpriteAnimPlayer: it logs its start and completion events, stops it 2 seconds
 * after Awake and plays it again at 3 seconds.
 */
using UnityEngine;

public class SpriteAnimTester : MonoBehaviour
{
    SpriteAnimPlayer spriteAnimPlayer;
    
    void Awake()
    {
        // Needs a SpriteAnimPlayer on the same GameObject, otherwise the subscriptions below
        // throw.
        spriteAnimPlayer = GetComponent<SpriteAnimPlayer>();
        spriteAnimPlayer.playStarted += _played;
        spriteAnimPlayer.playCompleted += _playCompleted;

        Invoke("UpdateX", 2.0f);
        Invoke("UpdateXX", 3.0f);
    }

    void UpdateX()
    {
        spriteAnimPlayer.Stop();
    }

    void UpdateXX()
    {
        spriteAnimPlayer.Play();
    }

    void _played(Animator anitor)
    {
        Debug.Log("played");
    }

    void _playCompleted(Animator anitor)
    {
        Debug.Log("playCompleted");
    }
}
