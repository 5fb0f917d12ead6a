/*
 * Converts between angles in radians and unit vectors in the XY plane; Atan2 returns angles in
 * [-π, π], so angle 0 maps to (1,0) and back.
 */
using UnityEngine;

public class mathUtil {
    public static Vector2 Vector2FromAngle(float angle) {
        return new Vector2(
            Mathf.Cos(angle),
            Mathf.Sin(angle)
        );
    }

    public static Vector3 Vector3FromAngle(float angle){
        return(new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f));
    }

    public static float AngleFromVector (Vector3 v) {
        return Mathf.Atan2(v.y,v.x);
    }

    public static float AngleFromVector (Vector2 v) {
        return Mathf.Atan2(v.y,v.x);
    }
}
