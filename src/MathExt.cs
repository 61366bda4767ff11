using UnityEngine;

public static class MathExt {

	/// <summary>
	/// Given a rectangle it returns a new rectangle that is offset by the shadow value and has it added to its width and height
	/// </summary>
	/// <param name="rect">A rectangle.</param>
	/// <param name="shadow">A float value</param>
	/// <returns>A new rectangle</returns>
	public static Rect ShadowRect(Rect rect, float shadow)
	{
			return new Rect(rect.x + shadow, rect.y + shadow, rect.width + shadow, rect.height + shadow);
	}

	public static int IndexOf(Object[] objs, Object obj)
    {
        int foundAt = -1;
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] == obj)
            {
                foundAt = i;
                break;
            }
        }
        return foundAt;
    }
	
	public static float DistanceFromLine( Vector2 P, Vector2 A, Vector2 B ) 
	{
		float distance = Mathf.Abs( (B.x-A.x)*(A.y-P.y) - (A.x-P.x)*(B.y-A.y) ) / Mathf.Sqrt( Mathf.Pow( B.x - A.x, 2f ) + Mathf.Pow( B.y - A.y, 2f ) );
		return distance;
	}
	
	public static float DistanceFromLine( float Px, float Py, float Ax, float Ay, float Bx, float By ) 
	{
		float distance = Mathf.Abs( (Bx-Ax) * (Ay-Py) - (Ax-Px) * (By-Ay) ) / Mathf.Sqrt( Mathf.Pow( Bx - Ax, 2f ) + Mathf.Pow( By - Ay, 2f ) );
		return distance;
	}
	
	public static float Atan2Deg(float y, float x) {
	     float result = Mathf.Atan2(y,x);
	     result *= Mathf.Rad2Deg;
	     if(result < 0)
	         result += 360f;
	
	     return result;
	}
	
	public static string formatTime(float totalSeconds)
	{
		if(totalSeconds < 0)
			return "--:--:--";
		
		int time = Mathf.FloorToInt(totalSeconds*1000);
	    int seconds = time / 1000;
	    time = time % 1000;
	    
	    int minutes = seconds / 60;
	    seconds = seconds%60;
	    time = Mathf.FloorToInt(time / 10);
	    
	    return (minutes < 10 ? "0" : "")+minutes+":"+(seconds < 10 ? "0" : "")+seconds+":"+(time < 10 ? "0" : "")+time;
	}
}
