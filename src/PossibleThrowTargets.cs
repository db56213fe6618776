/*
 * Publishes inspector-assigned throw targets through a static list that PackageScript searches
 * when aiming.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowTargets {
    public List<Transform> list = new List<Transform>();
}

public class PossibleThrowTargets : MonoBehaviour
{
    public static ThrowTargets targets;
    public Transform[] possibleTargets;
    
    private void Awake()
    {
        // Each Awake replaces the list, dropping targets added earlier.
        targets = new ThrowTargets();
    }

    void Start()
    {
        targets.list.AddRange(possibleTargets);
    }
}
