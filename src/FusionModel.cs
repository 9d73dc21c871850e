/*
 * Declares the data shapes for fusion: a fusion record with its state, props, animals and start
 * and end times, and payloads carrying money, diamond, icons, animals and timing.
 */
using System.Collections.Generic;

public class FusionRecord
{
    /// <summary>
    /// Values that FusionRecord.state takes.
    /// </summary>
    public const int STATE_NULL = 0;
    public const int STATE_FUSING = 1;

    public List<Prop> props;
    public List<long> animals;
    public int state;
    public long startTime;
    public long endTime;
}

public class FusionCreateData
{
    public long money;
    public List<UserProp> userProps;
    public FusionRecord fusionRecord;
}

public class FusionData
{
    public int count;
    public string icons;
    public string md5;
    public int countC;
    public string iconsC;
    public string md5C;
    public string icon;
    public Animal animal;
    public FusionRecord record;
    public List<int> levels;
}

public class FusionExpditeData
{
    public long diamond;
    public string icon;
    public Animal animal;
}

public class FusionTipData
{
    public long interval;
    public int money;
}

public class FusionResultData
{
    public string icon;
    public Animal animal;
}
