// Stand-in for ILRuntime's ValueTypeBinder: marks a CLR struct that the interpreter would copy without boxing.
namespace ILRuntime.Runtime.Enviorment
{
    public abstract class ValueTypeBinder
    {
    }

    public abstract class ValueTypeBinder<T> : ValueTypeBinder where T : struct
    {
    }
}
