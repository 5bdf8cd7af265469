/*
 * Serializable entry describing one particle effect: its text, prefab, placement, rotation and
 * whether it counts as a weapon effect.
 */
using UnityEngine;

[System.Serializable]
public class ParticleExamples {
    public string title;
    [TextArea]
    public string description;
    public bool isWeaponEffect;                                     
    public GameObject particleSystemGO;
    public Vector3 particlePosition;
    public Vector3 particleRotation;
}
