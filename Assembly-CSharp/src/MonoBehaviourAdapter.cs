using UnityEngine;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

/// <summary>
/// Lets hotfix classes inherit MonoBehaviour: the component on the GameObject is an Adaptor that
/// holds the hotfix object.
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

        public ILTypeInstance ILInstance { get; set; }
    }
}
