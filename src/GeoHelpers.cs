/*
 * Extension that drops a Vector3's z component to give a Vector2.
 */
using UnityEngine;

public static class GeoHelpers {
	
    public static Vector2 ToVector2(this Vector3 v){
        return new Vector2(v.x,v.y);
    }
}
