/*
 * Exposes hunter state as read-only properties: enter, result and buy data, a hunter list, an int
 * state and a long next time. Requests that buy, choose or give up report a status code, while the
 * state, list, result and next-time requests report completion only.
 */
using System.Collections.Generic;

public interface IBuyer
{
    HunterEnterData enterData { get; }
    HunterResultData resultData { get; }
    List<Hunter> hunterData { get; }
    HunterBuyData buyData { get; }
    int state { get; }
    long nextTime { get; }

    void GetState(LogicEmptyCallback cb);
    void ListHunters(LogicEmptyCallback cb);
    void BuyHunter(long hunterId, LogicCallback cb);
    void ListProps(LogicEmptyCallback cb);
    void Choose(long propId, LogicCallback cb);
    void GetResult(LogicEmptyCallback cb);
    void BuyProp(int count, LogicCallback cb);
    void GetNextTime(LogicEmptyCallback cb);
    void Giveup(LogicCallback cb);
}
