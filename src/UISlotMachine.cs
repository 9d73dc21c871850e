/*
 * Vertical slot reel whose items are stacked one itemHeight apart below this transform. Roll moves
 * the whole reel upward and sends each item that scrolls past back to the bottom. The roll speeds
 * up and runs loopCount plus three full loops, then slows through up to four more loops until item
 * finalIndex sits at the top. A UILocker key is held for the whole roll.
 */
using System.Collections;
using UnityEngine;

public class UISlotMachine : MonoBehaviour
{
    public int itemHeight;
    public Transform[] tfItems;

    private const float ROLL_SPEED = 1500f;
    private const int MAX_SPEED_LOOP_COUNT = 3;

    private void Start()
    {
        ResetPos();
    }

    public void Roll(int loopCount, int finalIndex)
    {
        StartCoroutine(Play(loopCount, finalIndex));
    }

    private void ResetPos()
    {
        transform.localPosition = Vector3.zero;
        for (int i = 0; i < tfItems.Length; ++i)
        {
            // Item i sits at -i*itemHeight, so with the reel at zero, item 0 is at the top.
            tfItems[i].localPosition = new Vector3(0f, -i * itemHeight);
        }
    }

    private IEnumerator Play(int loopCount, int finalIndex)
    {
        UILocker.LockUI("UISlotMachine::Play");

        // Ramp time: with 4 items, finalIndex 2 and itemHeight 100, (12+2)*100/1500*2 gives about
        // 1.87 seconds to reach full speed, and the same value sets the slowdown.
        float addTime = (tfItems.Length * MAX_SPEED_LOOP_COUNT + finalIndex) * itemHeight / ROLL_SPEED * 2f;
        float deltaTime = 0f;

        int i = 0;
        int j = 0;
        while (i < loopCount + MAX_SPEED_LOOP_COUNT)
        {
            deltaTime += Time.deltaTime;
            // Speed rises linearly from zero to ROLL_SPEED over addTime and then stays there.
            float rollSpeed = ROLL_SPEED * Mathf.Min(deltaTime / addTime, 1f);

            float newY = transform.localPosition.y + rollSpeed * Time.deltaTime;
            transform.localPosition = new Vector3(0, newY);

            // Once item j has scrolled fully past the top, it moves below the last item.
            if (newY >= (j + 1) * itemHeight)
            {
                tfItems[j].transform.localPosition = new Vector3(0, -(tfItems.Length + j) * itemHeight);
                // After the last item passes, the reel and items snap back to the starting layout,
                // which looks the same on screen, and one loop is counted.
                if (j == tfItems.Length - 1)
                {
                    ResetPos();
                    i++;
                }
                j = (j + 1) % tfItems.Length;
            }

            yield return null;
        }

        deltaTime = 0f;

        i = 0;
        j = 0;
        while (i < 4)
        {
            deltaTime += Time.deltaTime;
            // Speed drops from ROLL_SPEED toward a floor of 10%, so the reel still reaches its
            // stop point.
            float rollSpeed = ROLL_SPEED * Mathf.Max(1 - deltaTime / addTime, 0.1f);

            float newY = transform.localPosition.y + rollSpeed * Time.deltaTime;
            transform.localPosition = new Vector3(0, newY);

            if (newY >= (j + 1) * itemHeight)
            {
                // On the fourth slowdown loop, the roll stops once item finalIndex - 1 has passed,
                // leaving item finalIndex at the top.
                if (i == 3 && j == finalIndex - 1)
                {
                    UILocker.UnlockUI("UISlotMachine::Play");
                    break;
                }
                else
                {
                    tfItems[j].transform.localPosition = new Vector3(0, -(tfItems.Length + j) * itemHeight);
                }

                if (j == tfItems.Length -1)
                {
                    // When finalIndex is 0, the roll instead stops at the end of the third
                    // slowdown loop, before the reset, with item 0 back at the top.
                    if (i == 2 && finalIndex == 0)
                    {
                        UILocker.UnlockUI("UISlotMachine::Play");
                        break;
                    }
                    else
                    {
                        ResetPos();
                        i++;
                    }
                }
                j = (j + 1) % tfItems.Length;
            }

            yield return null;
        }
    }
}
