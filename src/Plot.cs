/*
 * Animates a marker along a path that runs from launchPosition to a circle of Radius around
 * anchorPoint, and draws it as editor gizmos; with ExecuteInEditMode, Update also runs in the
 * editor. Update moves a shared timer from 0 toward 1 and wraps it, and currentPos follows
 * function1 at that timer. OnDrawGizmos samples function1 every delta, draws the tangent from
 * function1Deriv at the same timer, and marks currentPos. function2 traces a swing below the
 * anchor and function3 an arc around it; function3 reads returnAngle, which only function2 sets,
 * so function2 must run first. sideLatch eases straight from launch to anchor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Plot : MonoBehaviour
{
	public Vector3 launchPosition;
	public Vector3 anchorPoint;
	public float Radius;
	public float delta = .1f;
	int dir = 1;
	float timer=0;
	int stage = 0;
	

	Vector3 currentPos;
	
	float returnAngle;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	void Update()
	{
		// At 1.5 units per second the timer reaches 1 after about 0.67 seconds; the marker then
		// snaps to the end point and the timer restarts at 0.
		timer += Time.deltaTime*1.5f;
		if(timer < 1)
		{
			currentPos = function1(timer);
		}
		else
		{
			currentPos = function1(1);
			timer = 0;
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(launchPosition,1);
		Gizmos.DrawWireSphere(anchorPoint,1);
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(anchorPoint,Radius);
		// With a zero step the sampling loop below would never advance.
		if(delta==0)
			return;
		
		Gizmos.color = Color.yellow;
		
		for(float i =0;i<=1;i+=delta)
		{
			// Each sample's sphere radius equals its parameter, so the markers grow from nothing
			// at the launch end to size 1 at the far end.
			Gizmos.DrawWireSphere(function1(i),i);
		}
		
		if(stage == 0)
		{
			Gizmos.DrawLine(currentPos,currentPos+ function1Deriv(timer));
		}
		

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(currentPos,1);
	}
	
	Vector3 function1(float t)
	{
		Vector3 result = Vector3.zero;
		
		float angle = MathUtils.AbsoluteAngleBetween(Vector3.up,anchorPoint - launchPosition);
		if(angle < 0) angle*=-1;
		angle/=90;
		
		Vector3 midPoint=Vector3.zero;

		float angle2 = MathUtils.AbsoluteAngleBetween(Vector3.right,launchPosition - anchorPoint);
		
		// Acos(R/d) is the angle at the anchor between the direction to launchPosition and the
		// point where a line from launchPosition touches the circle; Radius must not exceed the
		// distance d, or the result is NaN. Example: d = 10 and R = 5 give 60 degrees.
		float circle_angle = Mathf.Acos(Radius/Vector3.Distance(launchPosition,anchorPoint));
		// The sign of the turn depends on whether the direction from anchor to launch lies beyond
		// ±90 degrees (the left half) or within it.
		if(angle2 < -90 || angle2 >90)
		{
			angle2 += circle_angle/Mathf.PI*180;
		}
		else
		{
			angle2 -= circle_angle/Mathf.PI*180;
		}
		// midPoint is that tangent point on the circle, where every path from function1 ends.
		midPoint = anchorPoint + 
			MathUtils.RotateZ(Vector3.right,angle2) * Radius;
		
		// The bulge runs across the line from launch to the tangent point.
		Vector3 A = (midPoint - launchPosition).normalized;
		
		// A is turned to one side of the chord or the other depending on whether the anchor is
		// right or left of the launch point.
		if(anchorPoint.x > launchPosition.x)
		{
			A=MathUtils.RotateZ(A,-90);
		}
		else
		{
			A=MathUtils.RotateZ(A,90);
		}
		
		// The chord is covered in proportion to t squared, and the sideways bulge sin(πt²) is zero
		// at both ends and peaks at t² = 0.5 (t ≈ 0.71), with height a tenth of the horizontal
		// launch-to-tangent distance; so t = 0 gives launchPosition and t = 1 gives midPoint.
		result = launchPosition + ((midPoint - launchPosition) * t*t )+ Mathf.Sin(Mathf.PI * t*t)*A*Mathf.Abs((launchPosition.x - midPoint.x))*0.1f;
		
		return result;
	}
	
	
	
	/// <summary>
	/// Analytic derivative of function1 with respect to t, drawn as the tangent line.
	/// </summary>
	Vector3 function1Deriv(float t)
	{
		Vector3 result = Vector3.zero;
		
		float angle = MathUtils.AbsoluteAngleBetween(Vector3.up,anchorPoint - launchPosition);
		if(angle < 0) angle*=-1;
		angle/=90;
		
		Vector3 midPoint=Vector3.zero;
		
		float angle2 = MathUtils.AbsoluteAngleBetween(Vector3.right,launchPosition - anchorPoint);
		
		float circle_angle = Mathf.Acos(Radius/Vector3.Distance(launchPosition,anchorPoint));
		if(angle2 < -90 || angle2 >90)
		{
			angle2 += circle_angle/Mathf.PI*180;
		}
		else
		{
			angle2 -= circle_angle/Mathf.PI*180;
		}
		
		midPoint = anchorPoint + 
			MathUtils.RotateZ(Vector3.right,angle2) * Radius;
		
		Vector3 A = (midPoint - launchPosition).normalized;
		
		if(anchorPoint.x > launchPosition.x)
		{
			A=MathUtils.RotateZ(A,-90);
		}
		else
		{
			A=MathUtils.RotateZ(A,90);
		}

		// Chain rule on function1: d(t²)/dt = 2t and d sin(πt²)/dt = 2πt cos(πt²), each multiplied
		// by its own factor from function1.
		result =  2*(midPoint - launchPosition)*t + A*  Mathf.Abs((launchPosition.x - midPoint.x))*0.1f*2*Mathf.PI*t*Mathf.Cos(Mathf.PI*t*t);
		
		return result;
	}
	
	
	//FUNCITON 2
	Vector3 function2(float t)
	{
		//ANGLE
		//==============
		Vector3 result = Vector3.zero;
		
		float angle = MathUtils.AbsoluteAngleBetween(Vector3.up,anchorPoint - launchPosition);
		if(angle < 0) angle*=-1;
		
		// returnAngle, kept in a field for function3, falls from 90 at an angle of 0 to 0 at 45
		// degrees or more.
		returnAngle = Mathf.Clamp(90-angle*2,0,90);
		angle/=90;
		//End Angle
		//==============
		//MIDPOINT
		//==============
		float xOffset = Radius * (anchorPoint.x > launchPosition.x  ? 1:-1) * angle;

		// xOffset is Radius scaled by the angle over 90 and signed toward the anchor's side; at 45
		// degrees it is half the Radius.
		Vector3 midPoint = anchorPoint + xOffset*Vector3.right;

		// The two halves meet at t = 0.5 at (midPoint.x + xOffset, midPoint.y - Radius/2), and the
		// second half ends at t = 1 at (midPoint.x - xOffset, midPoint.y - Radius).
		if(t<0.5f)
		{
			result.x = midPoint.x + Mathf.Sin(t*Mathf.PI)*xOffset;
			result.y = midPoint.y - (Radius-Mathf.Cos(t*Mathf.PI)*Radius)*0.5f;
		}
		else
		{
			result.x =midPoint.x + xOffset;
			result.y = midPoint.y - Radius*0.5f;

			result.x += (Mathf.Cos((t-0.5f)*Mathf.PI)-1)*xOffset*2;
			result.y += Mathf.Cos(t*Mathf.PI)*Radius*0.5f;
		}
		
		
		return result;
	}
	
	Vector3 function2Deriv(float t)
	{
		//ANGLE
		//==============
		Vector3 result = Vector3.zero;
		
		float angle = MathUtils.AbsoluteAngleBetween(Vector3.up,anchorPoint - launchPosition);
		if(angle < 0) angle*=-1;
		
		angle/=90;
		//End Angle
		//==============
		//MIDPOINT
		//==============
		float xOffset = Radius * (anchorPoint.x > launchPosition.x  ? 1:-1) * angle;
		
		if(t<0.5f)
		{
			// Derivatives of the two halves of function2, term by term.
			result.x = Mathf.PI*Mathf.Cos(t*Mathf.PI)*xOffset;
			result.y = -Mathf.Sin(t*Mathf.PI)*Mathf.PI*Radius*0.5f;
		}
		else
		{
			result.x = -Mathf.Sin((t-0.5f)*Mathf.PI)*xOffset*2*Mathf.PI;
			result.y = -Mathf.Sin(t*Mathf.PI)*Mathf.PI*Radius*0.5f;
			
			
		}
		
		return result;
	}
	
	
	
	//FUNCITON 3
	Vector3 function3(float t)
	{
		Vector3 result = Vector3.zero;
		
		float returnAngleRadian = returnAngle/180*Mathf.PI;
		
		// The angle eases from returnAngle to 180 minus it, so the point passes under the anchor
		// at 90 degrees, at (anchor.x, anchor.y - Radius).
		float angle = MathUtils.SmoothStep(returnAngleRadian,Mathf.PI-returnAngleRadian,t);
		result.x = anchorPoint.x -  Radius * Mathf.Cos(angle);
		result.y = anchorPoint.y -  Radius * Mathf.Sin(angle);
		
		return result;
	}
	
	//FUNCITON 3
	Vector3 function3Deriv(float t)
	{
		Vector3 result = Vector3.zero;
		
		float returnAngleRadian = returnAngle/180*Mathf.PI;
		
		float angle = MathUtils.SmoothStep(returnAngleRadian,Mathf.PI-returnAngleRadian,t);
		float d1 = Mathf.PI-returnAngleRadian;
		float d2 = returnAngleRadian;
		
		float angleDeriv = (d1-d2)*0.5f;
		// angleDeriv times π·sin(πt) is the rate of a half-cosine ease between the two angles, and
		// dir scales the whole result.
		result.x = Radius * Mathf.Sin(angle)*angleDeriv*Mathf.PI*Mathf.Sin(Mathf.PI*t)*dir;
		result.y = -Radius * Mathf.Cos(angle)*angleDeriv*Mathf.PI*Mathf.Sin(Mathf.PI*t)*dir;
		
		return result;
	}
	
	Vector3 sideLatch(float t)
	{
		Vector3 result = Vector3.zero;
		Vector3 end = Vector3.zero;
		end.y = anchorPoint.y;
		end.x = anchorPoint.x;
		
		
		// Squaring t eases the move: t = 0.5 covers a quarter of the way; z stays 0.
		result.x = launchPosition.x + (end.x-launchPosition.x)*t*t;
		
		result.y = launchPosition.y+ (end.y-launchPosition.y)*t*t;
		
		return result;
	}
	
	
	Vector3 sideLatchDeriv(float t)
	{
		Vector3 result = Vector3.zero;
		Vector3 end = Vector3.zero;
		end.y = anchorPoint.y;
		end.x = anchorPoint.x;
		
		
		// The derivative of t squared is 2t.
		result.x = 2*(end.x-launchPosition.x)*t;
		
		result.y = 2*(end.y-launchPosition.y)*t;
		
		return result;
	}
}
