namespace LANLALOR.References
{
    /// <summary>
    /// Host-side view of the reference books that a plug-in reads through IPluginHost.References.
    /// </summary>
    public interface IReferences
    {
        IReferenceItem GetReference(string referenceName);
    }

    public interface IReferenceItem
    {
        IReferenceItemCollection Items { get; }
        IReferenceItem Parent { get; }
        object Value { get; }
        string Text { get; }
        string Description { get; }
    }

    public interface IReferenceItemCollection
    {
        int Count { get; }
        IReferenceItem this[int index] { get; }
        IReferenceItem this[object key] { get; }
    }
}
