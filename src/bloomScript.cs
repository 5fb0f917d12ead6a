using UnityEngine;

public class bloomScript : MonoBehaviour {
    tk2dSprite sprite;
    void Start() {
        sprite = GetComponent<tk2dSprite>();
    }

    /// <param name="color">Make sure these color alpha's are odd, like ff or 80 (not .5)</param>
    public void DoBloom(Vector3 position, Color color, float duration = .4f) {
        // positions of dragged still shows up at board position of 0, so
        // we need to make sure the "emit bloom" portion of the code deals with
        // this by overriding their current position immediately.
        iTween.Stop(gameObject);
        StopAllCoroutines();

        this.sprite.color = color;
        
        // A z of -2 keeps the bloom in front of the board.
        position.z = -2f;
        this.transform.position = position;
        
        this.transform.localScale = Vector3.one * 3f;
        this.gameObject.ScaleFrom(Vector3.zero, duration, 0f);
        // The fade lasts 1.3 times the scale time, e.g. 0.52 s for the default 0.4 s, so the
        // sprite is still fading after it reaches full size.
        StartCoroutine(AnimUtil.coFade(this.transform, 1f, 0f, duration * 1.3f));
    }
}
