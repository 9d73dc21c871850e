/// <summary>
/// Small record of an id, a name, a data string and a privilege level.
/// </summary>
public class SimpleObj
{
    public long id;
    public string name;
    public string data;
    public int privilegeLevel;
}
