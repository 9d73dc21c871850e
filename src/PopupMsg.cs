/// <summary>
/// A single on-screen message: Awake stores the component as the static instance and hides it,
/// ShowMsg displays text, restarts the fade tween and widens the backgrounds to fit, and OnEnd
/// hides it again.
/// </summary>
public class PopupMsg : UnityEngine.MonoBehaviour
{
    public UILabel labelContext;
    public UISprite spriteBg;
    public UISprite spriteFront;
    public TweenAlpha taMsg;

    public static PopupMsg instance { get; private set; }

    private void Awake()
    {
        instance = this;
        gameObject.SetActive(false);        
    }

    public static void Show(string text){
        instance.ShowMsg(text);
    }

    public void ShowMsg(string text)
    {
        // Null or empty text leaves the message as it was.
        if (!string.IsNullOrEmpty(text))
        {
            gameObject.SetActive(true);

            taMsg.ResetToBeginning();
            taMsg.PlayForward();

            labelContext.text = text;
            // With a label 100 wide, the front sprite becomes 367 and the background 433.
            spriteFront.width = labelContext.width + 267;
            spriteBg.width = labelContext.width + 333;
        }
    }

    public void OnEnd()
    {
        gameObject.SetActive(false);
    }
}
