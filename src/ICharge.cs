/*
 * Holds a settable list of charge items; Charge sends an id with a receipt string, and getChargeId
 * returns a string through its callback.
 */
using System.Collections.Generic;

public interface ICharge
{
	// 充值升值项目清单
	List<Charge> charges { get; set; }

	void Charge (long chargeId, string transactionReceipt, LogicCallback cb);

    void getChargeId(long chargeId, VoidStringDelegate cb);

}
