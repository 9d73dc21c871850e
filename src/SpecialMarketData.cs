/*
 * Reply to a shipping market purchase: a prop, animals and the new currency total.
 */
using System.Collections.Generic;

public class SpecialMarketData {
	public UserProp userProp;
	public List<Animal> animals;
	public int corrency;
}
