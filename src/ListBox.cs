/*
 * Builds a vertical list of empty item objects under a child named slidingPanel and scrolls that
 * panel when touch or mouse input flicks it. Initialize creates each item and sends
 * SetItemMessageName to TargetObject with the item and its index, so the target fills it in; a tap
 * reaches TargetObject the same way through SelectedMessageName. HandleInput runs in Update and
 * sets yVel only on release. FixedUpdate moves the panel by yVel, damps it, reverses it when the
 * panel passes either end, and can hide items outside the visible band.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListBox : MonoBehaviour
{
  Transform panelTrans;
  float panelHalfHeight;

  Vector3 startLocation = Vector3.zero;
  List<GameObject> items; 
  float itemHeight;
  BoxCollider boxCollider;

  /// <summary>
  /// Velocity multiplier per physics step; 0.9 keeps 90% of the speed each step.
  /// </summary>
  float drag = 0.9f;
  float velocityAdjustor = 1f;
  /// <summary>
  /// How far the panel may travel past either end before its velocity is turned back, with the
  /// speed capped at maxBounceVel.
  /// </summary>
  float bounce = 50;
  float maxBounceVel = 500;

  public GameObject TargetObject;
  public string SelectedMessageName;
  public string SetItemMessageName;

  int numberOfItems;
  bool canScroll;
  double touchStartTime;
  float yVel;
  /// <summary>
  /// Largest panel y before the panel bounces back: the total list height minus the visible half
  /// height.
  /// </summary>
  float topLimit;

  /// <summary>
  /// Panel y that puts the first item at the top of the visible area.
  /// </summary>
  float startPosition;

  public void Initialize(int numItems, float itemHeight, bool clipItems)
  {
    Initialize(numItems, itemHeight, Vector3.zero, clipItems);
  }

  bool clipItems;

  public void Initialize(int numItems, float itemHeight, Vector3 extents, bool clipItems)
  {
    this.clipItems = clipItems;
    panelTrans = transform.FindChild("slidingPanel");
    // Destroys earlier items, so Initialize can run again on the same list.
    Util.DestroyChildren(panelTrans);
    // With zero extents, the size comes from a sliced sprite two levels above slidingPanel.
    if (extents == Vector3.zero)
    {
      tk2dSlicedSprite sprite = panelTrans.parent.parent.GetComponent<tk2dSlicedSprite>();
      extents = sprite.GetBounds().extents;
    }
    // Only 80% of the half height counts as visible, which leaves a margin.
    panelHalfHeight = extents.y * 0.8f;

    boxCollider = gameObject.collider as BoxCollider;
    if (boxCollider == null)
    {
      boxCollider = gameObject.AddComponent<BoxCollider>();
    }
    boxCollider.extents = new Vector3(extents.x, extents.y, 0.1f);

    numberOfItems = numItems;
    this.itemHeight = itemHeight;

    items = new List<GameObject>();
    for(int i = 0; i < numberOfItems; i++)
    {
      GameObject item = new GameObject();
      item.transform.parent = panelTrans;
      // Items stack downward one itemHeight apart, slightly forward on z.
      item.transform.localPosition = new Vector3(0, i * -itemHeight, -0.1f);
      items.Add(item);
      object[] parms = new object[]{item, i};
      // RequireReceiver makes Unity log an error when no component on TargetObject handles the
      // message.
      TargetObject.SendMessage(SetItemMessageName, parms, SendMessageOptions.RequireReceiver);
    }
    // Example: 10 items 40 high with a half height of 100 give topLimit 300 and startPosition 80.
    topLimit = (numberOfItems * itemHeight) - panelHalfHeight;
    startPosition = panelHalfHeight - (itemHeight / 2);
    panelTrans.localPosition = new Vector3(0, panelHalfHeight - itemHeight, 0); 
    canScroll = true;

    ReturnToTop();
  }

  public void ReturnToTop()
  {
    panelTrans.localPosition = new Vector3(0, startPosition, 0); 
    UpdateItemVisibility();
  }

  void UpdateItemVisibility()
  {
    if(!clipItems)
    {
      return;
    }
    foreach(GameObject item in items)
    {
      // An item is visible when its whole height lies within panelHalfHeight of the parent's
      // centre; with a half height of 100 and items 40 high, centres less than 80 away qualify.
      bool isVisible = Mathf.Abs(panelTrans.parent.position.y - item.transform.position.y) + (itemHeight * 0.5f) < panelHalfHeight;
      Util.ToggleVisibility(item, isVisible);
    }
  }

  void Update()
  {
    if(items != null)
    {
      HandleInput();
    }
  }

  /// <summary>
  /// Scrolling uses fixedDeltaTime and drag applied per step, so it runs at the fixed physics rate.
  /// </summary>
  void FixedUpdate()
  {
    if(canScroll)
    {
      UpdateScrollPosition();
    }
  }

  void UpdateScrollPosition()
  {
    if(yVel != 0 && panelTrans != null)
    {
      // bounce from top
      if(panelTrans.localPosition.y < startPosition - bounce)
      {
        // Below the top bound the velocity is forced upward, and past the bottom bound it is
        // forced downward; either way its size never exceeds maxBounceVel.
        yVel = Mathf.Min(maxBounceVel, Mathf.Abs(yVel));
      }
      if(panelTrans.localPosition.y > topLimit + bounce)
      {
        yVel = Mathf.Min(maxBounceVel, Mathf.Abs(yVel)) * -1;
      }

      // scroll
      Vector3 localPos = panelTrans.localPosition;
      localPos.y += yVel * Time.fixedDeltaTime;
      panelTrans.localPosition = localPos; 
      yVel *= drag;
      // With zero as the target, Approximately passes only for values extremely close to zero, so
      // the decay runs many steps before it stops.
      if(Mathf.Approximately(yVel, 0))
      {
        yVel = 0;
      }

      UpdateItemVisibility();
    }
  }

  public void BobDown()
  {
    yVel = -maxBounceVel;
  }

  void HandleInput()
  {
    // Nothing to do without a touch, a held button or a release this frame.
    if(Input.touches.Length == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
    {
      return;
    }

    Vector3 mousePos = Vector3.zero;
    TouchPhase inputState = TouchPhase.Canceled;
    // The first touch takes priority over the mouse; frames where the mouse button is only held
    // stay Canceled and are ignored.
    if(Input.touches.Length > 0)
    {
      mousePos = Input.touches[0].position;
      inputState = Input.touches[0].phase;
    }
    else
    {
      mousePos = Input.mousePosition;
      if(Input.GetMouseButtonDown(0))
      {
        inputState = TouchPhase.Began;
      }
      if(Input.GetMouseButtonUp(0))
      {
        inputState = TouchPhase.Ended;
      }
    }
    
    
    if(inputState == TouchPhase.Began)
    {
      Ray ray = tk2dCamera.inst.camera.ScreenPointToRay(mousePos);
      RaycastHit hit;
      // A press counts only if it lands inside this object's collider.
      if(boxCollider.Raycast(ray, out hit, 1e8f))
      {
        startLocation = mousePos;
        touchStartTime = Time.time;
        isLegitTouch = true;
      } else
      {
        inputState = TouchPhase.Canceled;
        isLegitTouch = false;
      }
    }
    else if(inputState == TouchPhase.Ended)
    {
      bool wasLegitTouch = isLegitTouch;
      isLegitTouch = false;

      if(!wasLegitTouch)
      {
        return;
      }

      Vector3 posDelta = mousePos - startLocation;
      const int stationaryThreshold = 10;
      // Under 10 pixels of vertical screen travel counts as a tap, however long the press lasted.
      if(Mathf.Abs(posDelta.y) < stationaryThreshold)
      {
        int tappedCandidate = DetermineSelectedItem(mousePos);
        if(tappedCandidate >= 0)
        {
          object[] parms = new object[2];
          parms[0] = items[tappedCandidate];
          parms[1] = tappedCandidate;
          
          if(! String.IsNullOrEmpty(SelectedMessageName))
          {
            TargetObject.SendMessage(SelectedMessageName, parms, SendMessageOptions.RequireReceiver);
          }
        }
      } else
      {
        // scroll panel evaluation
        float dt = (float)(Time.time - touchStartTime);
        // Flick speed is the total vertical screen travel divided by the press duration; for
        // example, 300 pixels in 0.5 s gives 600.
        yVel = posDelta.y / dt;
        yVel *= velocityAdjustor;
      }
    }
  }
  
  /// <summary>
  /// True between a press inside the collider and its release; releases of presses that began
  /// outside are ignored.
  /// </summary>
  bool isLegitTouch;
  int DetermineSelectedItem(Vector3 loc)
  {
    Vector3 worldClickPoint = tk2dCamera.inst.camera.ScreenToWorldPoint(loc);
    worldClickPoint = panelTrans.InverseTransformPoint(worldClickPoint);
    
    // Row i spans downward from -i*itemHeight + itemHeight/2; with itemHeight 40, a local y of -50
    // gives floor(70/40) = 1, and rows out of range give -1.
    int abstractIndex = Mathf.FloorToInt(((itemHeight / 2) - worldClickPoint.y) / itemHeight);
    if(abstractIndex >= 0 && abstractIndex < numberOfItems)
    {
      return abstractIndex;
    }
    
    return -1;
  }
}
