/*
 * Base class for loaders that fetch named items over the web and pass each result to subclass
 * hooks. The static entry point creates a persistent object holding a DLCParams component, copies
 * the timing and retry settings into it, and then attaches the concrete loader. Each request
 * coroutine waits for its download, hands the result to the item hook, logs any error, and pauses
 * only after a successful request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public abstract class DLCLoader : MonoBehaviour
{
    [Serializable]
    public enum LoadingState
    {
        None = 0,
        Init,
        Ready,
        Run,
        Wait,
        Finalize,
        Stop
    }
    [Serializable]
    public enum ActionState
    {
        None = 0,
        BeforeBreak,
        BeforeDone,
        BeforeFailure,
        AfterBreak,
        AfterDone,
        AfterFailure
    }

    static public void RunLoader<T>(Dictionary<string, string> loaderParams, float waitAfterComplete = 0.2f, int maxRetryLoadCount = 5, float waitAfterWWWerror = 5, float waitBeforeComplete = 0, float waitBetweenRequest = 0) where T : DLCLoader
    {
        // Passing the component type to the constructor adds DLCParams at once, so the lookup
        // below finds it.
        var go = new GameObject(AppConfig.prefixAutoObject + typeof(T).Name, new Type[] { typeof(DLCParams) });
        var prm = go.GetComponent<DLCParams>();

        if (prm)
        {
            Debug.Log("run " + typeof(T).Name);
            // Keeps the helper object, and the loader added to it later, alive across scene loads.
            DontDestroyOnLoad(prm.gameObject);

            prm.loaderParams = loaderParams;
            prm.waitAfterComplete = waitAfterComplete;
            prm.maxRetryLoadCount = maxRetryLoadCount;
            prm.waitAfterWWWerror = waitAfterWWWerror;
            prm.waitBeforeComplete = waitBeforeComplete;
            prm.waitBetweenRequest = waitBetweenRequest;

            // The loader is added last, so its Unity startup callbacks already see the copied
            // settings.
            prm.gameObject.AddComponent<T>();
        }
    }

    protected Dictionary<string, string> _loaderParams;
    private int _maxRetryLoadCount =1;
    protected bool _isBreakPackRequest = false; // Флаг, что требуется немедленный прерывание загрузки пакетов DLC
    protected bool _isRetryLoad = false;
    private int _retryLoadCount = 0;
    private float _waitBeforeComplete = 0; // Таймаут перед завершением всех загрузок, нужен для того, чтобы дать возможность отработать шейдерам и скриптам
    private float _waitBetweenRequest =0; // Таймаут между всеми запросами добавлено для комплекса с тормознутыми типа 4-й нексус
    private float _waitAfterWWWerror = 5; // Таймаут после ошибки загрузки
    private float _waitAfterComplete = 0.2f; // Таймаут после завершения загрузки


    // The driver: reads the settings from DLCParams, requests every item in turn, runs the whole
    // package again while a hook asks for a retry (up to the retry count, waiting after an
    // error), hands over to DoAfterLoadingPackage and then removes the loader's object.
    IEnumerator Start()
    {
        var prm = GetComponent<DLCParams>();
        _loaderParams = prm.loaderParams;
        _maxRetryLoadCount = prm.maxRetryLoadCount;
        _waitAfterWWWerror = prm.waitAfterWWWerror;
        _waitBeforeComplete = prm.waitBeforeComplete;
        _waitBetweenRequest = prm.waitBetweenRequest;
        _waitAfterComplete = prm.waitAfterComplete;

        DoBeforeLoadingPackage();
        while (true)
        {
            _isRetryLoad = false;
            foreach (var item in new List<KeyValuePair<string, string>>(_loaderParams))
            {
                if (_isBreakPackRequest)
                    break;
                yield return StartCoroutine(MakeRequest(item.Key, item.Value));
            }
            if (!_isRetryLoad || _isBreakPackRequest || ++_retryLoadCount >= _maxRetryLoadCount)
                break;
            yield return new WaitForSeconds(_waitAfterWWWerror);
            DoBeforeRetryLoadingPackage();
        }

        if (_waitBeforeComplete > 0)
            yield return new WaitForSeconds(_waitBeforeComplete);
        DoAfterLoadingPackage();
        yield return new WaitForSeconds(_waitAfterComplete);
        Destroy(gameObject);
    }

    IEnumerator MakeRequest(string key, string uri)
    {
        Debug.Log(MgUnityExtension.AddTime("DLCLoader: BeforeMakeRequest: " + uri));
        var www = new WWW(uri);
        www.threadPriority = ThreadPriority.Low;

        yield return www;

        DoAfterLoadingItem(key, www);
        Debug.LogWarning(MgUnityExtension.AddTime("DLCLoader:MakeRequest: " + uri));

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning(MgUnityExtension.AddTime("DLCLoader:MakeRequest:www.error: " + www.error));
        }

        // Only a successful request pauses, and only when the pause is at least 0.05 s. With 0.03
        // there is no wait, and a failed request ends at once.
        if (string.IsNullOrEmpty(www.error)) // если лоадер не ругнулся
            if (_waitBetweenRequest >= AppConfig.timeWaitQuantium)
                yield return new WaitForSeconds(_waitBetweenRequest);
    }

    virtual protected void DoBeforeLoadingPackage() { }
    virtual protected void DoBeforeRetryLoadingPackage() { }
    virtual protected void DoAfterLoadingItem(string key, WWW www) { }
    virtual protected void DoAfterLoadingPackage() { }
}
