using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float rpm;

    // Start is called before the first frame update
    void Start()
    {
        LeanTween.rotateAroundLocal(gameObject, Vector3.right, -360, 60f / rpm).setLoopClamp();
    }
}
