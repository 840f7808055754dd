using UnityEngine;

/// <summary>
/// Margin.
/// 
/// A simple structure that contains left, top, right and bottom values.
/// 
/// We use margins to define the size of clickable area around a control.
/// </summary>

[System.Serializable]
public class Margin : System.IEquatable<Margin>
{
    public float Left;
    public float Top;
    public float Right;
    public float Bottom;

    public Margin( float all )
    {
		Left = all;
		Top = all;
		Right = all;
		Bottom = all;
    }
    
    public Margin( float left, float top, float right, float bottom )
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
    
    public bool Equals( Margin other )
    {
        // Fields are compared exactly, so values that differ only by rounding are not equal.
        if( other is Margin &&
			Left == other.Left &&
			Top == other.Top &&
			Right == other.Right &&
			Bottom == other.Bottom )
        {
            return true;
        }

        return false;
    }
    
    public override bool Equals( object x )
    {
        if( x is Margin )
        {
            return Equals ( (Margin)x );
        }
        
        return false;
    }
    
    public override int GetHashCode()
    {
        return Left.GetHashCode() ^
			Top.GetHashCode() ^
			Right.GetHashCode() ^
			Bottom.GetHashCode();
    }
    
    // ***************************************
    
    public static bool operator ==( Margin left, Margin right )
    {
        // A null left side is equal only to a null right side.
        if( left is Margin )
        {
            return left.Equals( right );
        }
        
        return !( right is Margin );
    }

    public static bool operator !=( Margin left, Margin right )			//If we define ==, we must define !=
    {
        if( left is Margin )
        {
            return !left.Equals( right );
        }
        
        return right is Margin;
    }
}
