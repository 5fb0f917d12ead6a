/*
 * Applies theme colours to a menu button's sprite, its optional highlight child and its optional
 * text child each time it is enabled. The children are looked up once in Awake, and any missing
 * ones are skipped.
 */
using UnityEngine;

public class menuButtonScript : MonoBehaviour
{
  tk2dSprite buttonSprite;
  tk2dSprite highlightSprite;
  tk2dTextMesh text;

  void Awake()
  {
    buttonSprite = GetComponent<tk2dSprite>();
    if(transform.FindChild("highlight"))
      highlightSprite = transform.FindChild("highlight").GetComponent<tk2dSprite>();
    if(transform.FindChild("text"))
      text = transform.FindChild("text").GetComponent<tk2dTextMesh>();
  }

  void OnEnable()
  {
    if(buttonSprite != null)
    {
      buttonSprite.color = ThemeManager.GetColors(ThemeItem.MenuButton);
    }
    if(highlightSprite != null)
    {
      highlightSprite.color = ThemeManager.GetColors(ThemeItem.MenuButtonHighlight);
    }
    if(text != null)
    {
      var c = ThemeManager.GetColors(ThemeItem.MenuButtonText);
      // The text is updated only when its colour differs from the theme colour.
      if(text.color != c)
        Util.UpdateTextColor(text, ThemeManager.GetColors(ThemeItem.MenuButtonText));
    }
  }
}
