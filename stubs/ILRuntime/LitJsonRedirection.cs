// Stand-in for the JsonMapper.RegisterILRuntimeCLRRedirection that only ILRuntime's edition of LitJson has.
namespace ILRuntime.Runtime.Enviorment
{
    public static class LitJsonRedirection
    {
        extension(LitJson.JsonMapper)
        {
            /// <summary>Hotfix types are CLR types here, so LitJson maps them without redirections.</summary>
            public static void RegisterILRuntimeCLRRedirection(AppDomain appdomain)
            {
            }
        }
    }
}
