using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour
{

    /// <summary>
    /// Static, so every instance shares this list; it is null until assigned.
    /// </summary>
    public static List<GameObject> cameras;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
