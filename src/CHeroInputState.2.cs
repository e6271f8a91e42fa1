/// <summary>
/// Three serializable input snapshots with identical fields: a short msec value plus four bool
/// flags for horizontal input, jump and fire. Each constructor sets every field to zero or false,
/// so a new instance records no input.
/// </summary>
[System.Serializable]
public class CHeroInputState__0
{
	/// <summary>
	/// As a short, msec holds at most 32767.
	/// </summary>
	public short msec;
	public bool inputHorizontalB;
	public bool inputHorizontalValue;
	public bool inputJumpBool;
	public bool inputFireBool;

	public CHeroInputState__0()
	{
		msec = 0;
		inputHorizontalB = false;
		inputHorizontalValue = false;
		inputJumpBool = false;
		inputFireBool = false;
	}
}

[System.Serializable]
public class CHeroInputState__1
{
	public short msec;
	public bool inputHorizontalB;
	public bool inputHorizontalValue;
	public bool inputJumpBool;
	public bool inputFireBool;

	public CHeroInputState__1()
	{
		msec = 0;
		inputHorizontalB = false;
		inputHorizontalValue = false;
		inputJumpBool = false;
		inputFireBool = false;
	}
}

[System.Serializable]
public class CHeroInputState__2
{
	public short msec;
	public bool inputHorizontalB;
	public bool inputHorizontalValue;
	public bool inputJumpBool;
	public bool inputFireBool;

	public CHeroInputState__2()
	{
		msec = 0;
		inputHorizontalB = false;
		inputHorizontalValue = false;
		inputJumpBool = false;
		inputFireBool = false;
	}
}
