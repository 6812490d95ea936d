/*
 * Serializable record of one saved game: its file, day count, credit, save time and version
 * string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SaveHistoryEntry
{
	[ES3Serializable]
	public String file;

	[ES3Serializable]
	public int dayCount;

	[ES3Serializable]
	public   int credit;

	[ES3Serializable]
	public DateTime saveDateTime;
    
	[ES3Serializable]
	public String version;

}
