/*
 * Edits a sloped conveyor through its remote control's scale and a ramp angle while editing. Init
 * loads speed and end bump from the ControllerConveyorSlope once, derives the angle from the
 * current scale and records the lock flags and any locked size. Each LateUpdate then either
 * derives the angle from the scale or, when one size is locked, rebuilds the other size from the
 * angle. Finally it writes angle, speed and end bump to the controller.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class PresetsConveyorSlope : MonoBehaviour
{
	public float speed = 0f;
	public bool haveEndBump = false;
	public float angle = 0f;
	public bool lockLenght = true;
	public bool lockHeight = false;
	
    private bool lockLenghtOld = false;
    private bool lockHeightOld = true;
	private float lockedHeight;
	private float lockedLenght;
	private ControllerConveyorSlope controller;
	
	public void Init()
	{
		if (controller == null)
		{
			controller = gameObject.GetComponent<RemoteControl>().controller.
				GetComponent<ControllerConveyorSlope>();

			speed = controller.speed;
			haveEndBump = controller.haveEndBump;
			angle = GetAngle();

            lockLenghtOld = lockLenght;
            lockHeightOld = lockHeight;

            if (lockLenght)
            {
            	lockedLenght = transform.localScale.z; 
            }

            if (lockHeight)
            {
            	lockedHeight = transform.localScale.y;
            }
		}
	}
	
	void LateUpdate()
	{
		if ( !Application.isEditor || Application.isPlaying )
		{
			return;
		}
		
		Init ();
		
        // Turning a lock on captures the current size at that moment; turning it off leaves the
        // captured value unused until the lock is turned on again.
        if (lockLenghtOld != lockLenght)
        {
            if (lockLenght)
            {
                lockedLenght = transform.localScale.z;
            }

            lockLenghtOld = lockLenght;
        }
		
        if (lockHeightOld != lockHeight)
        {
            if (lockHeight)
            {
                lockedHeight = transform.localScale.y;
            }

            lockHeightOld = lockHeight;
        }
		
		if (!lockHeight && !lockLenght)
        {
            angle = GetAngle();
        }
        else if (lockHeight && lockLenght)
        {
            // With both sizes locked, the scale is restored and the angle follows from it, so
            // edits to the angle are overwritten.
            transform.localScale = new Vector3(transform.localScale.x, lockedHeight, lockedLenght);
            angle = GetAngle();
        }
        else if (lockHeight)
        {
            // The angle is clamped to 1..89 degrees so the tangents below stay finite and
            // non-zero.
            angle = Mathf.Clamp(angle, 1, 89);

            transform.localScale = new Vector3(transform.localScale.x, lockedHeight, transform.localScale.z);
            SeteazaUnghiPastrezaInaltimea(angle);
        }
        else if (lockLenght)
        {
            angle = Mathf.Clamp(angle, 1, 89);
            
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, lockedLenght);
            SeteazaUnghiPastreazaLungimea(angle);
        }
        
		if (controller!=null)
		{
			controller.unghiRampa = angle;
			controller.speed = this.speed;
			controller.haveEndBump = this.haveEndBump;
		}
	}
	
    /// <summary>
    /// h1 is the diagonal over the length and the height less twice floorHeight, and the result
    /// adds acos(length/h1) to asin(floorHeight/h1). With floorHeight 0.5, length 4 and height 3,
    /// h1 is about 4.47 and the angle about 26.57 + 6.42 ≈ 33.0 degrees.
    /// </summary>
    public float GetAngle()
	{
		float inaltime = ControllerGeneric.floorHeight;
		float lungime = transform.localScale.z;
		float sizey = transform.localScale.y;
		
		float h1 = Mathf.Sqrt(lungime * lungime + (sizey - 2 * inaltime) * (sizey - 2 * inaltime));
		float h2 = Mathf.Sqrt(h1 * h1 - inaltime * inaltime);
		
		float unghi1 = Mathf.Acos(lungime / h1) * Mathf.Rad2Deg;
		float unghi2 = Mathf.Acos(h2 / h1) * Mathf.Rad2Deg;
		
		float totalangle = unghi1 + unghi2;
		
		return totalangle;
	}
	
    /// <summary>
    /// Keeps the height and solves the length as floorHeight/tan((180−angle)/2) plus (height −
    /// floorHeight)/tan(angle). At 45 degrees, with floorHeight 0.5 and height 3, this gives 0.207
    /// + 2.5 ≈ 2.71.
    /// </summary>
    public void SeteazaUnghiPastrezaInaltimea(float unghi)
	{
		float h1 = ControllerGeneric.floorHeight;
		float sizey = transform.localScale.y;
		float unghibaza = (180.0f - unghi) / 2;

	
		float offset1 = h1 / Mathf.Tan(unghibaza * Mathf.Deg2Rad);
		float offset2 = (sizey - h1) / Mathf.Tan(unghi * Mathf.Deg2Rad);
		
		float sizez2 = offset2 + offset1;
		transform.localScale = new Vector3(transform.localScale.x, sizey, sizez2);
	}
	
    /// <summary>
    /// Keeps the length and solves the height as (length −
    /// floorHeight/tan((180−angle)/2))·tan(angle) + floorHeight. At 45 degrees, with floorHeight
    /// 0.5 and length 4, this gives 3.79 + 0.5 ≈ 4.29.
    /// </summary>
    public void SeteazaUnghiPastreazaLungimea(float unghi)
	{
		float h1 = ControllerGeneric.floorHeight;
		float sizez = transform.localScale.z;
		float unghibaza = (180.0f - unghi) / 2;
		
		float offset1 = h1 / Mathf.Tan(unghibaza * Mathf.Deg2Rad);
		float offset2 = sizez - offset1;
		float offset3 = offset2 * Mathf.Tan(unghi * Mathf.Deg2Rad);
		
		float sizey2 = offset3 + h1;
		transform.localScale = new Vector3(transform.localScale.x, sizey2, sizez);
	}
}
