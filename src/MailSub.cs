/*
 * Display copy of a Mail: UpdateData copies the header fields and reduces the mail's attachment to
 * one DisplayData entry.
 */
using System;

public class MailSub
{
    public long id;
    public int senderId;
    public int type;
    public Boolean contain;
    public long createTime;
    public long deadline;
    public String value;
    public int animalDefId;
    public UserBaseInfo userBaseInfo;
	public DisplayData displayData = new DisplayData();

    public MailSub()
    {
    }

    /// <summary>
    /// Attachment checks follow a fixed precedence of prop, gift, animal, money, then diamond,
    /// falling back to TYPE_NONE, and only the first present one counts. Example: a mail with money
    /// 500 and diamond 10 but no prop, gift or animal gets TYPE_MONEY with value 500.
    /// </summary>
    public void UpdateData(Mail mail)
    {
        id = mail.id;
        senderId = mail.senderId;
        type = mail.type;
        contain = mail.contain;
        createTime = mail.createTime;
        deadline = mail.deadline;
        value = mail.value;
        animalDefId = mail.animalDefId;

		// A null userBaseInfo leaves any earlier value in place.
		if(mail.userBaseInfo != null)
		{
			userBaseInfo = mail.userBaseInfo;
		}

		// Defaults are TYPE_DEFAULT with the mail's count; a prop of any type other than fragment
		// or crown keeps this type.
		displayData.type = DisplayData.TYPE_DEFAULT; 
		displayData.value = mail.count;

        if (mail.prop != null)
        {
            if (mail.prop.type == Prop.TYPE_FRAGMENT)
            {
                displayData.type = DisplayData.TYPE_FRAGMENT;
            }
            else if (mail.prop.type == Prop.TYPE_CROWM)
            {
                displayData.type = DisplayData.TYPE_CROWN;
            }
            displayData.icon = mail.prop.icon;
        }
        else if(mail.gift!= null)
        {
            displayData.icon = mail.gift.icon;
            displayData.value = 1;
        }
        else if (mail.animalDefId != 0)
        {
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mail.animalDefId);
            displayData.icon = animalDef.portrait;
        }
        else if (mail.money != 0)
        {
            displayData.type = DisplayData.TYPE_MONEY;
            displayData.value = mail.money;
        }
        else if (mail.diamond != 0)
        {
            displayData.type = DisplayData.TYPE_DIAMOND;
            displayData.value = mail.diamond;
        }
        else
        {
            displayData.type = DisplayData.TYPE_NONE;
        }

    }
}
