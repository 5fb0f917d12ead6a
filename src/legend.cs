using UnityEngine;

/// <summary>
/// Key of a level's tile kinds, numbered as RulesManager.InitRulesSet numbers them: loose kinds
/// 1..L, then adjacent kinds L+1..L+A. Each entry is the kind's shape and its count per row,
/// column and box; adjacent kinds are marked as linked.
/// </summary>
public class legend : MonoBehaviour {

	readonly float spacing = 220f;

	/// <summary>
	/// A colorIndex of -1 draws every shape in the plain menu text colour instead of its own.
	/// </summary>
	public void Populate(int[] looseKeys, int[] adjacentKeys, int colorIndex = 0) {
		Util.DestroyChildren(transform);

		int numKinds = looseKeys.Length + adjacentKeys.Length;
		float x = -(numKinds - 1) * spacing / 2f;
		for (int kind = 1; kind <= numKinds; kind++) {
			bool isAdjacent = kind > looseKeys.Length;
			int count = isAdjacent ? adjacentKeys[kind - looseKeys.Length - 1] : looseKeys[kind - 1];
			Color color = colorIndex == -1 ? ThemeManager.GetColors(ThemeItem.MenuButtonText) : ThemeManager.ColorForShape(kind);

			GameObject shape = Instantiate(Resources.Load("Sprite")) as GameObject;
			shape.name = "shape" + kind;
			tk2dSprite sprite = shape.GetComponent<tk2dSprite>();
			sprite.SetSprite(tile.GetOverlayTextureNameFromKey(kind));
			sprite.color = color;
			shape.transform.parent = transform;
			shape.transform.localPosition = new Vector3(x, 0, 0);

			GameObject label = Instantiate(Resources.Load("text")) as GameObject;
			label.name = "count" + kind;
			label.transform.parent = transform;
			label.transform.localPosition = new Vector3(x, -90f, 0);
			Util.UpdateText(label.GetComponent<tk2dTextMesh>(), "x" + count + (isAdjacent ? " linked" : ""), color);

			x += spacing;
		}
	}
}
