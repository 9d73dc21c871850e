/*
 * Prop mixing data: a rule lists input holders and outputs that are a prop or an animal def id,
 * and PropMixData carries a name, an icon, an animal and user props.
 */
using System.Collections.Generic;

public class PropMixOut
{
    public Prop prop;
    public long animalDefId;
}

public class PropMixRule
{
    public const int GUIDE_MIX_ID = 37;
    public long id;
    public string name;
    public bool old;
    public List<PropHolder> inputs;
    public List<PropMixOut> outputs;
    public long endTime;
    public int position;
}

public class PropMixData
{
    public string name;
    public string icon;
    public Animal animal;
    public List<UserProp> userProps;
}
