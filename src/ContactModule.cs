/// <summary>
/// Contact is the message record that ContactModule.Quest sends to contactService as its only
/// argument.
/// </summary>
public class Contact
{
    public long time;
    public int level;
    public int channel;
    public long userId;
    public string name;
    public string value;
    public string version;
}

	
public	class ContactModule:ModuleBase,IContact
{
	const string SERVICE_NAME = "contactService";

    public ContactModule(ModuleManager modmgr)
		
        :base(modmgr)
	
    {	
    }
		
    #region IContact implementation	
	
    public void Quest (Contact contact)
	
    {
        RequestInfo info = new RequestInfo();
        info.service = SERVICE_NAME;
        info.method = "quest";
        info.args = new object[]{ contact };
        // No reply handler is set, so nothing is read back, and busy is false for this request.
        info.type = typeof(void);
        info.busy = false;
        SendRequest(info);		
    }
		
    #endregion	
}
