using UnityEngine;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

/// <summary>
/// Lets hotfix classes inherit MonoBehaviour: the component on the GameObject is an Adaptor that
/// passes Unity's messages on to the hotfix object.
/// </summary>
public class MonoBehaviourAdapter : CrossBindingAdaptor
{
    public override System.Type BaseCLRType => typeof(MonoBehaviour);

    public override System.Type AdaptorType => typeof(Adaptor);

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }

    public class Adaptor : MonoBehaviour
    {
        public Adaptor()
        {
        }

        public Adaptor(AppDomain appdomain, ILTypeInstance instance)
        {
            AppDomain = appdomain;
            ILInstance = instance;
        }

        public AppDomain AppDomain { get; set; }

        /// <summary>Set after AddComponent, so Awake and OnEnable of that call find it null.</summary>
        public ILTypeInstance ILInstance { get; set; }

        void Awake() => Call("Awake");
        void OnEnable() => Call("OnEnable");
        void Start() => Call("Start");
        void Update() => Call("Update");
        void OnDisable() => Call("OnDisable");
        void OnDestroy() => Call("OnDestroy");

        void Call(string method)
        {
            if (ILInstance != null)
                AppDomain.Invoke(ILInstance.Type.FullName, method, ILInstance);
        }
    }
}
