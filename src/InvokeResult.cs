/// <summary>
/// Generic result wrapper carrying a typed payload, a message text and a status code.
/// </summary>
public class InvokeResult<T>
{
    public T data;

    public string message;

    public int statusCode;
}
