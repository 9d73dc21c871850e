/*
 * Exposes ranks and the player's own rank, with a list request.
 */
using System.Collections.Generic;

public interface IRank
{
	List<UserRank> ranks { get; }

	UserRank selfRank { get; }

	void List (LogicEmptyCallback cb);
}
