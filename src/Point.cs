public struct Point {//used to store a location
	private int rowInternal;
	private int collumnInternal;
	/// <summary>
	/// Writing x or z directly leaves row and collumn unchanged, so the two can drift apart.
	/// </summary>
	public float x;
	public float z;
	public bool occupied;
	public Point(int r, int c, bool isOccupied) { //default, need 3 params
		rowInternal = r;
		collumnInternal = c;
		// Cell centre is half a unit in, so row 2, column 5 gives x 2.5, z 5.5.
		x = r + 0.5f; //location is always middle of grid
		z = c + 0.5f;
		occupied = isOccupied;
	}
	public Point(int r, int c) { //occupied is optional param, defaults to unoccupied
		rowInternal = r;
		collumnInternal = c;
		x = r + 0.5f;
		z = c + 0.5f;
		occupied = false;
	}
	public int row
	{//updates position values when we set an integer location
	 //allows the program to move between integer grid and decimal location without error
		get
		{
			return rowInternal;
		}
		set
		{
			rowInternal = value;
			x = value + 0.5f;
		}
	}
	public int collumn
	{ //ditto
		get {
			return collumnInternal;
		}
		set{
			collumnInternal = value;
			z = value + 0.5f;
		}
	}
	public override string ToString(){ //for debugging purpouses
		// The occupied flag is left out of the output.
		return "Point (" + rowInternal + ", " + collumnInternal + ") ";
	}
	public static Point operator +(Point lhs, Point rhs){ //allows points to add and subtract in math operations
		// The sum is always unoccupied, whatever the operands' flags, and its x and z are
		// recomputed from the summed row and column.
		return new Point(lhs.rowInternal + rhs.rowInternal, lhs.collumnInternal + rhs.collumnInternal);
	}
	public static Point operator -(Point lhs, Point rhs){
		return new Point(lhs.rowInternal - rhs.rowInternal, lhs.collumnInternal - rhs.collumnInternal);
	}
}
