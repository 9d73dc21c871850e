/*
 * Mail as received from mailService; MailSub.UpdateData copies it and turns its prop, gift,
 * animal, money or diamond into one display entry.
 */
using System;

public class Mail
{
    public const int TYPE_SYSTEM = 0;
    public const int TYPE_FRIEDND = 1;

    public long id;
    public int senderId;
    public int type;
    public Boolean contain;
    public long createTime;
    public long deadline;
    public String value;
    public int animalDefId;
    public UserBaseInfo userBaseInfo;
    public Prop prop;
    public int count;
    public Gift gift;
    public int diamond;
    public int money;
}
