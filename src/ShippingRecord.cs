/*
 * One user's shipping state: owner id, boxes, currency, reputation, help count, rewards, and the
 * next start and stay times.
 */
using System.Collections.Generic;

public class ShippingRecord {
	public const long REWARD_REPUTATION_TIME = 1800000L;
	public long userId;
	public List<ShippingBox> boxes;
	public int currency;
	public int reputation;
	public int expediteDiamond;
	public int helpCount;
	public int rewardReputation;
	public int rewardCurrency;
	public int extraReward;
	public long nextStartTime;
	public long nextStayTime;
	public int type;
}
