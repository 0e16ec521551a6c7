/*
 * Animates the sign's first child. The child starts at -verticalOffset, moves up to
 * +verticalOffset and back, each leg taking 1/verticalSpeed seconds, and spins a full turn every
 * 1/rotationSpeed seconds, so rotationSpeed 0.5 gives one turn per 2 seconds.
 */
using UnityEngine;

public class InfoSignHandler : MonoBehaviour
{
    public float verticalSpeed;
    public float verticalOffset;
    public float rotationSpeed;

    private Transform parent;

    // Start is called before the first frame update
    void Start()
    {
        parent = transform.GetChild(0);

        parent.localPosition = new Vector3(0, -verticalOffset, 0);
        // Vertical Movement
        LeanTween.moveLocalY(parent.gameObject, verticalOffset, 1f / verticalSpeed).setEaseInOutCubic().setLoopPingPong();
        // Rotation
        LeanTween.rotateAround(parent.gameObject, Vector3.up, 360f, 1f / rotationSpeed).setLoopClamp();
    }
}
