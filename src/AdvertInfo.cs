/*
 * Advert timing values; AdvertModule sets adTimeNext from adDuration.
 */
using UnityEngine;

public class AdvertInfo
{
    public long adTimeNext;
	public int adDiamond;
	public int adDuration;
}
