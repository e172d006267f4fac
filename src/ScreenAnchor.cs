/*
 * Places this object at a screen-anchored point projected onto a world plane. Each qualifying
 * Update builds a plane through the reference collider or the renderer and measures the sprite's
 * on-screen size. It then converts alignment plus offset into a screen point and raycasts that
 * point onto the plane. This runs every frame in the editor; elsewhere it runs on the first frame
 * or when doUpdate is set, which clears itself.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAnchor : MonoBehaviour
{
  public new Camera camera;
  
  public HAlign H_align;
  public float   H_offset;
  public OffsetUnits H_units;
  
  public VAlign V_align;
  public float   V_offset;
  public OffsetUnits V_units;
  
  private Renderer sprite;
  private float spriteScreenWidth;
  private float spriteScreenHeight;
  
  public BoxCollider referenceCollider;
  
  private Plane projPlane;

  public bool doUpdate = true;
  private bool firstUpdate = true;

  void Start ()
  {
    sprite = GetComponent<Renderer>();
  }

  void Update ()
  {
    if (camera == null)
    {
      return;
    }

    if (doUpdate || firstUpdate || Application.isEditor)
    {
      // The collider is enabled only while it is measured, because a disabled collider reports
      // empty bounds. It is switched off again at the end of the update.
      if (referenceCollider != null)
      {
        referenceCollider.enabled = true;
        // A Vector3.back normal makes the plane parallel to XY at the reference's depth, so
        // anchoring assumes a camera looking roughly along Z.
        projPlane = new Plane(Vector3.back, referenceCollider.transform.position);
      }
      else
      {
        projPlane = new Plane(Vector3.back, sprite.transform.position);
      }
      UpdateScreenSize();
      UpdatePosition();
      doUpdate = false;
      firstUpdate = false;
      if (referenceCollider != null)
      {
        referenceCollider.enabled = false;
      }
    }
  }
  
  private void UpdatePosition ()
  {
    transform.position = GetSpritePosition(H_align, H_units, H_offset, V_align, V_units, V_offset);
  }

  public void UpdateScreenSize()
  {
    // Width and height are the pixel distances between the projected left/right and top/bottom
    // faces through the bounds center, so perspective depth is included.
    Bounds spriteBounds = GetSpriteBounds();
    spriteScreenWidth = Vector3.Distance(
      camera.WorldToScreenPoint(spriteBounds.center - Vector3.right * spriteBounds.extents.x), 
      camera.WorldToScreenPoint(spriteBounds.center + Vector3.right * spriteBounds.extents.x));
    spriteScreenHeight = Vector3.Distance(
      camera.WorldToScreenPoint(spriteBounds.center + Vector3.up * spriteBounds.extents.y),
      camera.WorldToScreenPoint(spriteBounds.center - Vector3.up * spriteBounds.extents.y));
  }
    
  private Bounds GetSpriteBounds() {
    if (referenceCollider != null) {
      return referenceCollider.bounds;
    } else {
      return sprite.bounds;
    }
  }
  
  private float WorldToScreenSize (float size)
  {
    Vector3 zero = camera.WorldToScreenPoint(Vector3.zero);
    return Vector3.Distance(zero, camera.WorldToScreenPoint(Vector3.right * size));
  }
  
  private float ScreenToWorldSize (float size)
  {
    // Projects screen x=0 and x=size onto projPlane and returns the world distance between the two
    // hits.
    Ray zeroRay = camera.ScreenPointToRay(Vector3.zero);
    float zeroDist;
    projPlane.Raycast(zeroRay, out zeroDist);    
    Vector3 zeroPoint = zeroRay.GetPoint(zeroDist);
    
    zeroRay = camera.ScreenPointToRay(Vector3.right*size);
    projPlane.Raycast(zeroRay, out zeroDist); 
    Vector3 sizePoint = zeroRay.GetPoint(zeroDist); 
    
    return Vector3.Distance(zeroPoint, sizePoint);
  }
  
  /// <summary>
  /// The alignment's numeric value times half the screen dimension picks the anchor; a value of 1,
  /// for example, gives the screen center. The offset is scaled by screen size for Fraction, by the
  /// measured sprite size for SpriteUnits, and otherwise used as pixels. Example: width 1000, align
  /// value 2 and offset -0.5 in SpriteUnits with a 100 px sprite give x = 1000 - 50 = 950.
  /// </summary>
  public Vector3 GetSpritePosition (HAlign h_align, OffsetUnits h_units, float h_offset, VAlign v_align, OffsetUnits v_units, float v_offset)
  {
    float screenX = 0;
    float screenY = 0;
    
    float finalOffset = h_offset;
    
    if (h_units == OffsetUnits.Fraction)
    {
      finalOffset *= Screen.width;
    }
    else if (h_units == OffsetUnits.SpriteUnits)
    {
      finalOffset *= spriteScreenWidth;
    }
    
    screenX = (float)h_align * Screen.width / 2f + finalOffset;
    
    finalOffset = v_offset;

    if (v_units == OffsetUnits.Fraction)
    {
      finalOffset *= Screen.height;
    }
    else if (v_units == OffsetUnits.SpriteUnits)
    {
      finalOffset *= spriteScreenHeight;
    }
    
    screenY = (float)v_align * Screen.height / 2f + finalOffset;

    Ray ray1 = camera.ScreenPointToRay (new Vector3 (screenX, screenY, 0));

    float dist;
    projPlane.Raycast (ray1, out dist);

    return ray1.GetPoint (dist);
  }
}
