/// <summary>
/// Pairs an id with an int value, as in AnimalCategoryData's lists.
/// </summary>
public class SimpleData
{
    public const int TYPE_LIGHT_DRAW_FIRST = 0;
    public const int TYPE_LIGHT_DRAW_SECOND = 1;

    public long id;

    public int value;
}
