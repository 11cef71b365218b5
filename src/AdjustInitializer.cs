using UnityEngine;
using com.adjust.sdk;

[RequireComponent(typeof(Adjust))]
public class AdjustInitializer : MonoBehaviour {

    [SerializeField]
    private string _androidId;
    [SerializeField]
    private string _iosId;

    private void Awake()
    {
        var adjust = GetComponent<Adjust>();
        string token = null;
#if UNITY_IOS&&!UNITY_EDITOR
        token = _iosId;
#else        
        token = _androidId;
#endif

        var config = new AdjustConfig(token, adjust.environment, true);
        Adjust.start(config);
    }

}
