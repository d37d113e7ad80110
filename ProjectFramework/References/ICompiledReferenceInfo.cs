/*
 * Exposes a read-only Version and CompilationDate pair.
 */
using System;

namespace ProjectFramework.References
{
    public interface ICompiledReferenceInfo
    {
        Version Version { get; }
        DateTime CompilationDate { get; }
    }
}
