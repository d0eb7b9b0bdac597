/*
 * Holds one counteroffer banner's settings and orders entries by priority, so a list of them sorts
 * ascending by priority.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CounterofferData : IComparable 
{
	public GameObject bannerGO; 
	public int isShowBanner;
	public int priority;
	public int delayTime;
    public int showBannerAfter;
    public string openTime;

	public CounterofferData() {}

    /// <summary>
    /// Compares priority only, so lower values come first; any other argument, including null,
    /// throws.
    /// </summary>
    public int CompareTo(object o) 
	{
		CounterofferData other = o as CounterofferData;
		if(other != null)
		{ 
			return this.priority.CompareTo(other.priority); 
		} 
		else
		{
			throw new System.Exception("Couldn't compare two objects"); 
		}
	}

	public override string ToString()
	{
		// openTime is left out of this text.
		return string.Format("BannerGO = {0}\n" +
		                     "IsShowBanner = {1}\n" +
		                     "DelayTime = {2}\n" +
		                     "Priority = {3}\n" +
		                     "ShowBannerAfter = {4}\n", bannerGO, isShowBanner, delayTime, priority, showBannerAfter);
	}
}
