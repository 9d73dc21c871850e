/// <summary>
/// Pairs a feature code (functionName) with the user level at which that feature opens; the TYPE
/// constants are feature codes, and UserModule keys its unlock table by functionName.
/// </summary>
public class FunctionLevelData {
    public const int TYPE_ADVERT = 3;
    public const int TYPE_QUEST = 4;
    public const int TYPE_SHIPPING = 6;
    public const int TYPE_BOOTH = 5;
    public const int TYPE_CHEST = 7;
    public const int TYPE_RANK = 8;
    public const int TYPE_FRIENDS = 9;
    public const int TYPE_MIX = 12;
    public const int TYPE_BOOK = 13;
    public const int TYPE_ACTIVITY = 15;
    public const int TYPE_DAILY = 16;
    public const int TYPE_FUSION = 17;
    public const int TYPE_BUYER = 18;
    public const int TYPE_DECORATE = 19;
	
    public int functionName;
    public int level;
}
