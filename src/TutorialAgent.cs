using UnityEngine;

public class TutorialAgent : MonoBehaviour
{
    public Vector3 DesiredLocation;
    public float MoveSpeed = 10f;
    public AudioSource Source;
    public Animator Animator;
    public float updateStep = 0.03f; 
    public int sampleDataLength = 1024;
    
    private float currentUpdateTime;
    private float clipLoudness = 0f;
    private float[] clipSampleData;

    /// <summary>
    /// DesiredLocation starts at the current position, so the agent stays still until it is given a
    /// target.
    /// </summary>
    void Awake()
    {
        DesiredLocation = transform.position;
        clipSampleData = new float[sampleDataLength];
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, DesiredLocation, Time.deltaTime * MoveSpeed);

        // While the clip plays, every updateStep seconds, loudness is the mean absolute value of
        // sampleDataLength samples read from its current play position. Above 0.02 the talk
        // animation plays.
        currentUpdateTime += Time.deltaTime;

        if (Source.clip != null && Source.isPlaying)
        {
            
            if (currentUpdateTime >= updateStep)
            {
                currentUpdateTime = 0;

                Source.clip.GetData(clipSampleData, Source.timeSamples);
                clipLoudness = 0f;

                foreach (var sample in clipSampleData)
                {
                    clipLoudness += Mathf.Abs(sample);
                }
                clipLoudness /= sampleDataLength;
            }
        }
        else
        {
            clipLoudness = 0;
        }

        Debug.Log(clipLoudness);
        Animator.SetBool("Talk", clipLoudness > 0.02f); 
    }
}
