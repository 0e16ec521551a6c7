using UnityEngine;

// One cloud over one tile
public class CloudController : MonoBehaviour
{
    public void Reveal()
    {
        gameObject.SetActive(false);
    }
}
