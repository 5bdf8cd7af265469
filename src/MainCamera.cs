using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a random clip from audioList whenever the previous one ends, so background music loops
/// forever.
/// </summary>
public class MainCamera : CameraManager
{
    public Vector3 cameraPositionDiff;

    public List<AudioClip> audioList;

    private AudioSource audioPlayer ;

    // Start is called before the first frame update
    void Start()
    {
        transform.LookAt(new Vector3(0, 1, 0));

        audioPlayer = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // Needs at least one clip in audioList; an empty list makes the index out of range.
        if (!audioPlayer.isPlaying)
        {
            int i = Random.Range(0, audioList.Count);

            audioPlayer.clip = audioList[i];

            audioPlayer.Play();
        }
    }
}
