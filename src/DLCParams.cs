/*
 * Holds loader settings as inspector fields: a string-to-string parameter map, three wait times,
 * an error wait of 5 and a retry limit of 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class DLCParams : MonoBehaviour
{

  public Dictionary<string, string> loaderParams = new Dictionary<string, string>();

  public float waitBetweenRequest = 0;
  public float waitBeforeComplete = 0;
  public float waitAfterComplete = 0;
  public float waitAfterWWWerror = 5;
  public int maxRetryLoadCount = 5;
}
