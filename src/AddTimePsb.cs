/*
 * Holds an integer ID with AddTime and Possibility values, tagged with Sync positions 0 to 2;
 * equality and hashing use only ID, so objects sharing an ID compare equal whatever their other
 * values.
 */
using Framework.DataStruct;

public class AddTimePsb : Base
{
    public AddTimePsb ()
    {
    }

	// 初始化赋值
	public AddTimePsb (int InID, int InAddTime, int InPossibility)
	{
		ID = InID;
		AddTime = InAddTime;
		Possibility = InPossibility;
	}

	[Sync (0)]
	public int ID {
		get;
		private set;
	}

	[Sync (1)]
	public int AddTime {
		get;
        set;
    }

	[Sync (2)]
	public int Possibility {
		get;
		set;
	}

	public override int GetHashCode()
	{
		// override object.GetHashCode
		return ID;
	}

    public override string ToString()
	{
		return "AddTimePsb : ID = " + ID + ", AddTime = " + AddTime + ", Possibility = " + Possibility;
    }

    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is AddTimePsb && (InObj as AddTimePsb).ID == ID;
    }
}
