/*
 * Lists the column checks a text control can take; None turns the regex check off.
 */
namespace LANLALOR.CodeAPI.DBObjects.DBDataSetSource.Tools
{
    public enum ColumnRegexPatterns
    {
        RNN,
        OPF,
        BIN,
        IIN,
        OKPO,
        RegNumber,
        Integer,
        NotEmpty,
        PostIndex,
        Custom,
        None
    }
}
