/*
 * Stores the language settings file name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageUtils : MonoBehaviour 
{
	public static string LanguageSettingsFileName = "/Lang.txt";	
}
