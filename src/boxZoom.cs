/*
 * Shows a magnified view of one box of the board through a second tk2d camera, and hides it again.
 * Show records the box index, activates the zoom camera at 1.4x and places a highlight rectangle.
 * It then works out the camera's viewport region and position from where the main camera draws
 * that rectangle, nudging boxes on the board's edges inward. Start must run before Show or Hide,
 * since it finds the zoom camera and the rectangle that those static methods use. Other code can
 * ask whether a tile falls in the zoomed box.
 */
using UnityEngine;

public class boxZoom : MonoBehaviour {
  static boxZoom inst;
  public static tk2dCamera zoomCamera;
  static GameObject zoomBoxRect;

  public static bool IsZoomMode;
  /// <summary>
  /// Index of the zoomed box, read by IsTileIndexInCurrentZoom; Hide leaves it unchanged.
  /// </summary>
  static int boxIndex;

  void Awake()
  {
    inst = this;
  }

  void Start () {
    zoomCamera = GameObject.Find("zoomCamera").GetComponent<tk2dCamera>();
    zoomBoxRect = transform.parent.FindChild("zoomBoxRect").gameObject;
    Hide();
  }

  public static bool IsTileIndexInCurrentZoom(int tileIndex)
  {
    return RulesManager.GetBoxIndexFromTileIndex(tileIndex) == boxIndex;
  }

  public static void Show(int index)
  {
    zoomCamera.camera.backgroundColor = ThemeManager.GetColors(ThemeItem.MainBackground);

    // prepare to show
    boxIndex = index;
    IsZoomMode = true;
    zoomCamera.gameObject.SetActive(true);
    zoomCamera.zoomScale = 1.4f;

    DisplayZoomBoxRect(boxIndex);

    float boxSizeInWorld = RulesManager.boxWidth * BoardUtil.cellWidth;
    float boxSizeInWorldH = RulesManager.boxHeight * BoardUtil.cellHeight;
    // Ratios of the scaled resolution to the main camera's pixel size, used to turn screen
    // positions into scaled units.
    float viewportWidthScaler = tk2dCamera.inst.ScaledResolution.x / tk2dCamera.inst.camera.pixelWidth;
    float viewportHeightScaler = tk2dCamera.inst.ScaledResolution.y / tk2dCamera.inst.camera.pixelHeight;

    Vector3 zoomBoxScreenPosition = tk2dCamera.inst.camera.WorldToScreenPoint(zoomBoxRect.transform.position);
    // Dividing by zoomScale expresses the position in the zoom camera's units.
    zoomBoxScreenPosition.x *= viewportWidthScaler / zoomCamera.zoomScale;
    zoomBoxScreenPosition.y *= viewportHeightScaler / zoomCamera.zoomScale;

    float viewportX = zoomBoxScreenPosition.x - boxSizeInWorld / 2f;
    float viewportY = zoomBoxScreenPosition.y - boxSizeInWorldH / 2f;

    Vector2 adjust = Vector2.zero;
    // Example: with zoomScale 1.4 and a box 90 wide, adjust.x = (90 / 1.4) * 0.4 * 0.5, about
    // 12.9.
    adjust.x = (boxSizeInWorld / zoomCamera.zoomScale) * (zoomCamera.zoomScale - 1) * 0.5f;
    adjust.y = (boxSizeInWorldH / zoomCamera.zoomScale) * (zoomCamera.zoomScale - 1) * 0.5f;

    if (IsLeftEdge(boxIndex)) 
    {
      viewportX += adjust.x;
    }
    if (IsRightEdge(boxIndex)) 
    {
      viewportX -= adjust.x;
    }
    if (IsTopEdge(boxIndex)) 
    {
      viewportY -= adjust.y;
    }
    if (IsBottomEdge(boxIndex)) 
    {
      viewportY += adjust.y;
    }

    if (IsRightEdge(boxIndex))
    {
      viewportX += 5;
    }

    zoomCamera.viewportRegion = new Vector4(viewportX, viewportY, boxSizeInWorld, boxSizeInWorldH);

    Vector3 zoomPos = zoomBoxRect.transform.position;
    Vector2 halfSize = zoomBoxRect.GetComponent<tk2dSlicedSprite>().dimensions * 0.5f;
    // The camera is offset from the rectangle by half its size plus the viewport offset, and its z
    // matches the main camera's.
    halfSize.x += viewportX;
    halfSize.y += viewportY;
    zoomPos.x -= halfSize.x;
    zoomPos.y -= halfSize.y;
    zoomPos.z = tk2dCamera.inst.transform.position.z;
    zoomCamera.transform.position = zoomPos;
  }

  static bool IsLeftEdge(int boxIndex)
  {
    // Boxes are numbered row by row, numBoxCols per row; with 3 columns and 3 rows, box 3 is on
    // the left edge, box 5 on the right edge, boxes 0 to 2 on the top and boxes 6 to 8 on the
    // bottom.
    return boxIndex % RulesManager.numBoxCols == 0;
  }

  static bool IsRightEdge(int boxIndex)
  {
    return (boxIndex + 1) % RulesManager.numBoxCols == 0;
  }

  static bool IsTopEdge(int boxIndex)
  {
    return boxIndex < RulesManager.numBoxCols;
  }

  static bool IsBottomEdge(int boxIndex)
  {
    return boxIndex >= RulesManager.numBoxCols * (RulesManager.numBoxRows - 1);
  }

  public static void Hide()
  {
    zoomBoxRect.SetActive(false);
    zoomCamera.gameObject.SetActive(false);
    IsZoomMode = false;
  }

  static void DisplayZoomBoxRect(int boxIndex)
  {
    zoomBoxRect.SetActive(true);
    zoomBoxRect.GetComponent<validationRect>().Configure(ErrorCategory.zoomBox, boxIndex);
    Vector3 localPos = zoomBoxRect.transform.localPosition;
    localPos.y += zoomBoxRect.transform.parent.FindChild("board").localPosition.y;
    zoomBoxRect.transform.localPosition = localPos;
  }

}
