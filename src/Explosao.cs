/*
 * Plays an explosion's sound on request and destroys its object after tempoMaximoVida seconds.
 */
using UnityEngine;

public class Explosao : MonoBehaviour
{
   
    public AudioClip explosionAudio;
    public float tempoMaximoVida;
    float timeVida;
    void Awake()
    {
       
    }
    private void Start()
    {
        
        timeVida = 0;
    }
    // Update is called once per frame
    void Update()
    {
        // Adds up frame time from Start, so a zero or negative tempoMaximoVida destroys the object
        // on its first Update.
        timeVida += Time.deltaTime;
        if(timeVida >= tempoMaximoVida)
        {
            Destroy(gameObject);
        }
    }

    public void PlayAudio()
    {
        if (!GetComponent<AudioSource>().isPlaying && !GameManager.instance.noSound)
        {
            
            GetComponent<AudioSource>().PlayOneShot(explosionAudio);
        }
    }
}
