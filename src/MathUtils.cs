using System;
using UnityEngine;
using System.Collections.Generic;

public class MathUtils  
{
    public static double E = 2.718281828459045;
  
   /// <summary>
   /// Rotates counterclockwise about the Z axis and keeps z. For example, (1, 0, 5) rotated by 90
   /// gives about (0, 1, 5).
   /// </summary>
   public static Vector3 RotateZ(Vector3 toRotate, float degrees)
   {
      //Degrees to radians
      degrees = Mathf.PI*degrees/180f;
      
      //Counter clockwise rotation in the form of:
      // [x'] = [cos(theta)  -sin(theta)][x] -----> x' = cos(theta) * x - sin(theta) * sy
      // [y']   [sin(theta)   cos(theta)][y] -----> y' = sin(theta) * x + cos(theta) * y
      // The reason for the return temporary variable is z should be the same
      
      float tX = (Mathf.Cos(degrees) * toRotate.x - Mathf.Sin(degrees) * toRotate.y);
      float tY = (Mathf.Sin(degrees) * toRotate.x + Mathf.Cos(degrees) * toRotate.y);
      
      
      toRotate.x = tX;
      toRotate.y = tY;
      
      return toRotate;
   }  

   /// <summary>
   /// Despite the name, this returns a signed angle in degrees within -180 to 180. It is positive
   /// when b lies counterclockwise of a in the XY plane.
   /// </summary>
   public static float AbsoluteAngleBetween(Vector3 a, Vector3 b)
   {
      //Normalize both vectors first
      a.Normalize();
      b.Normalize();
      
      //Rotate A by 90 degrees so the sign of the angle tells
      //on which side of A vector B lies
      Vector3 sideNormal = RotateZ(a, 90);
      
      return Mathf.Atan2(Vector3.Dot(sideNormal, b), Vector3.Dot(a, b))/Mathf.PI * 180;
   }
   
   /// <summary>
   /// Cosine ease: t = 0 gives min, t = 0.5 gives the midpoint and t = 1 gives max. Outside 0 to 1
   /// it swings back rather than clamping.
   /// </summary>
   public static float SmoothStep(float min, float max, float t)
   {
      return max - (max - min)*.5f - Mathf.Cos(Mathf.PI * t)*((max - min)*.5f);
   }
   
   /// <summary>
   /// Derivative of SmoothStep with respect to t. It is zero at t = 0 and t = 1 and peaks at t =
   /// 0.5.
   /// </summary>
   public static float SmoothStepDerivative(float min, float max, float t)
   {
      return Mathf.Sin(Mathf.PI*t)*((max-min)*.5f) * (Mathf.PI);
   }
   //=============================
   // Impeded Vector Direction
   //=============================
   // Finds the direction a moving vector will go along a surface

   public static Vector3 ImpedededVectorDirection(Vector3 movement,
         Vector3 surfaceNormal) {
         // Removes the normal component of the unit movement. The result is not renormalized: its
         // length is 1 for movement along the surface and 0 for movement along the normal.
         return (movement.normalized - surfaceNormal.normalized *
            Vector3.Dot(movement.normalized, surfaceNormal.normalized));
     }
     
     // If I want to move to this spot along a line
     public static Vector3 GetPointOnRectangle(Vector3 center, float width, 
                                            float height, Vector3 targetPoint)
     {
        float tx = targetPoint.x - center.x;
        float ty = targetPoint.y - center.y;
        
        float xOnRectangle;
        float yOnRectangle;
        
        //Slope?
        float rectangularSlope = width / height;
        float tSlope = Mathf.Abs(tx / ty);
        
        if(tSlope > rectangularSlope)
        {
           xOnRectangle = width * 0.5f;
           if(tx < 0)
              xOnRectangle *= -1f;
           
           yOnRectangle = ty * (xOnRectangle / tx);
        }
        else
        {
           yOnRectangle = height * 0.5f;
           if(ty < 0)
              yOnRectangle *= -1f;
           
           xOnRectangle = tx * (yOnRectangle / ty);
        }
        
        Vector3 result = new Vector3(xOnRectangle, yOnRectangle);
        return center + result;
     }
     
     public static float Cosh(float t)
     {
        return 0.5f * (Mathf.Pow((float)E, t) + Mathf.Pow((float)E, -t));
     }
     
     /// <summary>
     /// Fisher-Yates shuffle of the list in place.
     /// </summary>
     public static void Shuffle<T>(ref List<T> list)
     {
         System.Random rng = new System.Random();
         int n = list.Count;  
         while (n > 1) {  
             n--;  
             int k = rng.Next(n + 1);  
             T value = list[k];  
             list[k] = list[n];  
             list[n] = value;  
         }  
     }		
     
     /// <summary>
     /// Bubble sort in place. It returns the same list, keeps equal distances in their order, and
     /// takes O(n²) distance checks.
     /// </summary>
     public static List<Vector3> SortDistanceAscencing(List<Vector3> list, Vector3 refPos)
     {
         bool swapped = false;
         do {
             swapped = false;
             for (int i = 0; i < list.Count - 1; i++) {
                 if (Vector3.Distance(list[i], refPos) > Vector3.Distance(list[i + 1], refPos)) {
                     Vector3 var = list[i];
                     list[i] = list[i + 1];
                     list[i + 1] = var;
                     swapped = true;
                 }
             }
         } while (swapped);    
         return list;
     }
     
     public static List<Vector3> SortDistanceDescending(List<Vector3> list, Vector3 refPos)
     {
         bool swapped = false;
         do {
             swapped = false;
             for (int i = 0; i < list.Count - 1; i++) {
                 if (Vector3.Distance(list[i], refPos) < Vector3.Distance(list[i + 1], refPos)) {                                                   
                     Vector3 var = list[i];
                     list[i] = list[i + 1];
                     list[i + 1] = var;
                     swapped = true;
                 }
             }
         } while (swapped);
         return list;
     }
}
