/*
 * Scrolls a child named slidingPanel vertically under touch or mouse drags, with bounce-and-drag
 * physics but without items. Input and scrolling run only while this object sits at the local
 * position it had in Awake, so both pause while it is moved elsewhere. Initialize sets the start
 * height from half the camera's scaled resolution plus an offset, and ReturnToTop snaps the panel
 * there and starts a downward bob.
 */
using UnityEngine;

public class ScrollPanel : MonoBehaviour
{
  Transform panelTrans;
  
  Vector3 startLocation = Vector3.zero;
  
  float drag = 0.9f;
  float velocityAdjustor = 1f;
  float bounce = 50;
  float maxBounceVel = 500;

  double touchStartTime;
  float yVel;
  float topLimit;
  float startPosition;
  
  void Awake()
  {
    startLocalPosition = transform.localPosition;
  }
  
  public void Initialize(float startDelta, float topLimit)
  {
    panelTrans = transform.FindChild("slidingPanel");
    this.topLimit = topLimit;
    float halfScreenHeight = tk2dCamera.inst.ScaledResolution.y * 0.5f;
    // Example: a scaled height of 960 and startDelta -100 give a startPosition of 380.
    startPosition = halfScreenHeight + startDelta;
    ReturnToTop();
  }
  
  public void ReturnToTop()
  {
    panelTrans.localPosition = new Vector3(0, startPosition, 0); 
    BobDown();
  }

  Vector3 startLocalPosition;

  void Update()
  {
    if (transform.localPosition == startLocalPosition)
      HandleInput();
  }
  
  void FixedUpdate()
  {
    if (transform.localPosition == startLocalPosition)
      UpdateScrollPosition();
  }

  void UpdateScrollPosition()
  {
    if(yVel != 0 && panelTrans != null)
    {
      // bounce from top
      if(panelTrans.localPosition.y < startPosition - bounce)
      {
        // Below the top bound the velocity turns upward, and past topLimit it turns downward,
        // capped at maxBounceVel.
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
      // Velocities under 5 are zeroed so the panel settles instead of creeping.
      if(Mathf.Abs(yVel) < 5)
      {
        yVel = 0;
      }
    }
  }

  public void BobDown()
  {
    // Twice the bounce cap, so the bob moves further than a normal bounce.
    yVel = -maxBounceVel * 2;
  }

  void HandleInput()
  {
    if(Input.touches.Length == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
    {
      return;
    }
    
    Vector3 mousePos = Vector3.zero;
    TouchPhase inputState = TouchPhase.Canceled;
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
      else if(Input.GetMouseButton(0))
      {
        inputState = TouchPhase.Moved;
      }
    }
    
    if(inputState == TouchPhase.Began)
    {
      startLocation = mousePos;
      touchStartTime = Time.time;
    }
    else if(inputState == TouchPhase.Moved)
    {
      Vector3 posDelta = mousePos - startLocation;
      float dt = (float)(Time.time - touchStartTime);
      // While the button is held, velocity is the average speed since the press, recomputed every
      // frame; nothing clears it on release, so the panel drifts and decays afterwards.
      yVel = posDelta.y / dt;
      yVel *= velocityAdjustor;
    }
  }

  internal bool IsMoving()
  {
    // A larger threshold applies when the IsKindle setting is true.
    return Mathf.Abs(yVel) > (Settings.IsKindle ? 80 : 24);
  }
}
