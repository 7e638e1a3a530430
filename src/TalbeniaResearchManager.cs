/*
 * Holds the single character key under research; Start publishes the instance in globalManager.
 */
using SimpleJSON;
using UnityEngine;

public class TalbeniaResearchManager : MonoBehaviour
{
    public static TalbeniaResearchManager globalManager;

    public static string researchTarget;

    private void Start()
    {
        TalbeniaResearchManager.globalManager = this;
    }

    private void Update()
    {
    }
}
