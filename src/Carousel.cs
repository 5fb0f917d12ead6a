/*
 * Lays out child objects in a row under this object and scrolls the row sideways when the mouse
 * drags it, with inertia, then snaps the row to the nearest item with an iTween move. Initialize
 * must run before AddItem, because it sets the spacing between items, the collider size and the
 * squared-distance range that Update uses to scale each item by its distance from the parent's
 * position. A short press that barely moves counts as a tap. Tapping the item at the current
 * snapped index invokes the selection callback with that index, and tapping any other item tweens
 * the row to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Carousel : MonoBehaviour
{
  /// <summary>
  /// Range of scales for items: items near the parent's position grow toward maxScale and distant
  /// items shrink to minScale.
  /// </summary>
  float minScale = 0.5f;
  float maxScale = 1.1f;

  public List<Transform> Items;

  /// <summary>
  /// Horizontal velocity in local units per second; HandleInput writes it while dragging, and
  /// Update moves the row by it and damps it.
  /// </summary>
  Vector3 vel = Vector3.zero;
  /// <summary>
  /// Local position for the next added item; it starts slightly forward on z and advances by
  /// perItemPositionDelta with each AddItem.
  /// </summary>
  Vector3 layoutCursor;
  Vector3 perItemPositionDelta;

  float maxSizeDistanceSqr;
  float minSizeDistanceSqr;

  Vector3 lastUpdatedPosition;
  bool isDragging;
  Vector3 lastTouchDownPoint;
  float maxSpeed = 2600f;

  Vector3 boxColliderSize;

  Action<int> selectedCallback;

  Vector3 initialTouchPoint;
  double touchDownTime;

  void Awake()
  {
    Items = new List<Transform>();
  }

  /// <summary>
  /// Clears the list and the layout cursor; objects added earlier leave the list but stay parented
  /// under the carousel.
  /// </summary>
  public void Initialize(Vector3 delta, Vector3 boxColliderSize, Action<int> callback)
  {
    Items.Clear();
    perItemPositionDelta = delta;
    this.boxColliderSize = boxColliderSize;
    selectedCallback = callback;
    
    layoutCursor = new Vector3(0, 0, -0.1f);
    // With spacing of length 100, maxSizeDistanceSqr is 2500 and minSizeDistanceSqr is 4.
    maxSizeDistanceSqr = Mathf.Pow(delta.magnitude * 0.5f, 2);
    minSizeDistanceSqr = Mathf.Pow(delta.magnitude * 0.02f, 2);

    ReturnToStart();
  }
  
  public void AddItem(GameObject ci)
  {
    Transform trans = ci.transform;
    trans.parent = transform;
    ci.transform.localPosition = layoutCursor;
    layoutCursor += perItemPositionDelta;
    Items.Add(ci.transform);

    // Reuses an existing BoxCollider or adds one, so tap raycasts can find every item.
    BoxCollider bc = ci.collider as BoxCollider;
    if (bc == null)
    {
      bc = ci.AddComponent<BoxCollider>();
    }
    bc.size = boxColliderSize;
  }

  public void ReturnToStart()
  {
    transform.localPosition = new Vector3(0, 0, -0.1f);
  }

  void Update()
  {
    HandleInput();

    if (vel != Vector3.zero)
    {
      // Once the button is released and the speed falls below the square root of 30000, about 173
      // units per second, gliding stops and the row tweens to the nearest item.
      if (!isDragging && vel.sqrMagnitude < 30000)
      {
        vel = Vector3.zero;
        int index = GetCurrentIndexFromPanelPosition(transform.localPosition);
        TweenMoveToIndex(index, 0.3f);
      } else {
        Vector3 pos = transform.localPosition;
        pos += Time.deltaTime * vel;
        transform.localPosition = pos;
        // The damping scales with frame time: at 30 fps the velocity keeps 0.8 of its value each
        // frame.
        vel *= (1f - 6 * Time.deltaTime);
      }
    }

    // scale thumbs based on distance
    if (transform.position != lastUpdatedPosition)
    {
      lastUpdatedPosition = transform.position;
      for (int i = 0; i < Items.Count; i++)
      {
        Transform t = Items [i];
        float sqrDist = (transform.parent.position - t.position).sqrMagnitude;
        // Example: with minSqr 4 and maxSqr 2500, an item at squared distance 1254 gives 0.5,
        // which stays 0.5 after the inversion, so the scale is 0.5 + 0.5 * 0.6 = 0.8.
        float val = (sqrDist - minSizeDistanceSqr) / maxSizeDistanceSqr;
        val = Mathf.Clamp(1f - val, 0f, 1f);
        float scale = minScale + val * (maxScale - minScale);
        scale = Mathf.Clamp(scale, minScale, maxScale);
        t.localScale = scale * Vector3.one;
      }
    }
  }

  void TweenMoveToIndex(int index, float time)
  {
    // Item i sits at i*delta inside the carousel, so moving the carousel to -i*delta brings that
    // item to the carousel's origin.
    Vector3 destination = (index) *  -perItemPositionDelta;
    bool isSmallMove = (transform.localPosition - destination).magnitude < perItemPositionDelta.magnitude * 0.1f;
    Hashtable args = iTween.Hash(
      "position", destination,
      "islocal", true, 
      "time", time,
      "easetype", isSmallMove? "linear" : "linear");
    iTween.MoveTo(gameObject, args);
  }

  int GetCurrentIndexFromPanelPosition(Vector3 pos)
  {
    // Uses the distance from the origin in units of spacing, so the sign is lost; with spacing 200
    // and x at -450, 2.25 rounds to index 2.
    int index = Mathf.RoundToInt(pos.magnitude / perItemPositionDelta.magnitude);
    if (transform.localPosition.x > 0) index = 0;// hack to address drag when already past left
    index = Mathf.Clamp(index, 0, Items.Count - 1);
    return index;
  }

  void HandleInput()
  {
    if (Input.GetMouseButtonDown(0))
    {
      isDragging = true;
      // Converting to world units means drag distances match the 50-unit tap threshold below.
      initialTouchPoint = tk2dCamera.inst.camera.ScreenToWorldPoint(Input.mousePosition);
      lastTouchDownPoint = initialTouchPoint;
      touchDownTime = Time.time;
      // Stops any running snap tween so it does not fight the drag.
      iTween.Stop(gameObject);
    }

    if (Input.GetMouseButtonUp(0))
    {
      isDragging = false;

      // A zero velocity would skip the snapping branch in Update, so a tiny velocity makes the row
      // snap on the next frame.
      if (vel == Vector3.zero)
      {
        // kick start animation
        vel = new Vector3(0.1f, 0, 0);
      }

      Vector3 touchDelta = lastTouchDownPoint - initialTouchPoint;
      float distance = touchDelta.magnitude;
      // lastTouchDownPoint holds the last drag sample, so this measures the total world-space
      // travel against 50 units within 0.2 seconds.
      if (distance < 50 && Time.time - touchDownTime < 0.2f)
      {
        // user just tapped the carousel, assume select item
        RaycastHit hit;
        Ray r = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
        bool hitSomething = Physics.Raycast(r, out hit, 1e8f);
        // Only direct children count, which matches how AddItem parents each item and gives it a
        // collider.
        if (hitSomething && hit.transform.parent == transform)
        {
          int tapItemIndex = Items.IndexOf(hit.transform);
          int currentItemIndex = GetCurrentIndexFromPanelPosition(transform.localPosition);
          print("indexCurrentlyFocused: " + currentItemIndex);
          print("indexAtMousePos: " + tapItemIndex);

          if (tapItemIndex == currentItemIndex)
          {
            selectedCallback(currentItemIndex);
          } else {
            // nudge to new item
            vel = Vector3.zero;
            TweenMoveToIndex(tapItemIndex, 0.5f);
          }
        }
      }
    }

    if (isDragging)
    {
      Vector3 input = tk2dCamera.inst.camera.ScreenToWorldPoint(Input.mousePosition);
      // Example: a move of 10 units in 1/30 s gives 1.5 * 10 * 30 = 450, and from rest the
      // averaging below makes the velocity 225.
      float dragVel = 1.5f * (input - lastTouchDownPoint).x / Time.deltaTime;
      Vector3 startDrag = new Vector3(Mathf.Clamp(dragVel, -maxSpeed, maxSpeed), 0, 0);
      vel = (vel + startDrag)/2f;
      lastTouchDownPoint = input;
    }
  }
}
