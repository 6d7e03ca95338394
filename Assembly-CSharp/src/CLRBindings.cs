namespace ILRuntime.Runtime.Generated
{
    /// <summary>
    /// Entry of the generated CLR bindings. None are generated, so hotfix calls into CLR code go
    /// through reflection.
    /// </summary>
    class CLRBindings
    {
        public static void Initialize(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
        }
    }
}
