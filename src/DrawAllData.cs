/*
 * Reply of the mail drawAll request: remaining mails plus combined reward data.
 */
using System.Collections.Generic;

public class DrawAllData
{
    public List<Mail> mails;
    public DropGroupData dropGroupData;
}
