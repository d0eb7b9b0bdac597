/*
 * Turns remote JSON into an RWSwithcerData holding four integers. A missing field keeps its
 * default: 0 for firstStart and counterOffer, and -1 for the two run-rate values. Any exception
 * during parsing yields null instead of a partial result.
 */
using UnityEngine;

public class RWSwithcerData
{
    public int firstStart;
    public int counterOffer;
    /// <summary>
    /// -1 remains when the remote settings omit the value.
    /// </summary>
    public int runRateThisApp = -1;
    public int runRateThisAppless = -1;
}

public class RZ_JSONParser
{
    public static RWSwithcerData JSONParse(string jsonString)
    {
        RWSwithcerData config = new RWSwithcerData();
        try {
            JSONObject jsonData = new JSONObject(jsonString);
            if (jsonData.IsNull)
                throw new System.FormatException("not JSON");

            if(jsonData.HasField("firstStart"))
                config.firstStart = (int)jsonData["firstStart"].i;
            else            
                Debug.Log("hasnt firstStart");

            if(jsonData.HasField("runRateThisApp"))
                config.runRateThisApp = (int)jsonData["runRateThisApp"].i;
            else
                Debug.Log("hasnt runRateThisApp");
            
            if(jsonData.HasField("runRateThisAppless"))
                config.runRateThisAppless = (int)jsonData["runRateThisAppless"].i;
            else
                Debug.Log("hasnt runRateThisAppless");

            if(jsonData.HasField("counterOffer"))
                config.counterOffer = (int)jsonData["counterOffer"].i;
            else
                Debug.Log("counterOffer");
        }
        catch (System.Exception)
        {
            Debug.Log("Parser error");
            return null;
        }
        return config;
    }
}
