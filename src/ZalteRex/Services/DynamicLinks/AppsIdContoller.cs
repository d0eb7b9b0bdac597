/*
 * Installs the default AppsIdState in the shared dynamic-links settings on awake, then in Start
 * downloads the remote state once. A state that parses, has a different version and saves to file
 * replaces the current one. Afterwards the controller destroys its own object, so the check runs
 * once per instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ZalteRex.Services.DynamicLinks
{
    public class AppsIdContoller : GlobalSingletonBehaviour<AppsIdContoller>
    {
        protected override void DoAwake()
        {
            base.DoAwake();
            _state = AppsIdState.CreateDefaultInstance();

            _dls = AppSettings.instance.dynamicLinks;
            // The settings hold the same state object this controller tracks and replaces.
            _dls.appsId = _state;
        }

        // Use this for initialization
        System.Collections.IEnumerator Start()
        {
            WWW www = new WWW(AppsIdState.defaultRemoteUri);
            yield return www;

            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                AppsIdState newState = AppsIdState.CreateFromString(System.Text.Encoding.UTF8.GetString(www.bytes));
                if (null != newState && !_state.isEqualVersion(newState))
                {
                    // The new state is swapped in only after it is saved to file.
                    if (newState.SaveToFile())
                    {
                        _state = newState;
                        _dls.appsId = _state;
                    }
                }
            }
            www.Dispose();

            yield return null;

            Destroy(gameObject);
            yield break;
        }

        AppsIdState _state;
        AppSettings.DynamicLinksSettings _dls;
    }
}
