// Stand-in for ILRuntime's bundled Mono.Cecil symbol readers: the pdb is handed to Assembly.Load as is.
namespace ILRuntime.Mono.Cecil.Cil
{
    public interface ISymbolReaderProvider
    {
    }
}

namespace ILRuntime.Mono.Cecil.Pdb
{
    public class PdbReaderProvider : ILRuntime.Mono.Cecil.Cil.ISymbolReaderProvider
    {
    }
}
