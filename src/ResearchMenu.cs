using UnityEngine;

public class ResearchMenu : MonoBehaviour
{
    // Arrow drawn between research nodes
    public GameObject arrowPrefab;
}
