/*
 * Spins its object about the world up axis. Update applies spinSpeed scaled by frame time, and the
 * three methods set it to 4, -4 or 0.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
    private float spinSpeed;
    private void Update()
    {
        transform.RotateAround(Vector3.up, spinSpeed * Time.deltaTime);
    }
    private void SpinLeft()
    {
        spinSpeed = 4;
    }
    private void SpinRight()
    {
        spinSpeed = -4;
    }
    private void StopSpinning()
    {
        spinSpeed = 0;
    }
}
