/*
 * Table classes with no members of their own: each binds a table to an int-keyed cfg row type, and
 * all lookup and loading behaviour comes from config.CSVTable.
 */
namespace garderel.tab
{
    public class knowType : config.CSVTable<knowType, int, cfg.knowType>
    {
    }

    public class knowSyntax : config.CSVTable<knowSyntax, int, cfg.knowSyntax>
    {
    }

    public class knowSyntaxStudy : config.CSVTable<knowSyntaxStudy, int, cfg.knowSyntaxStudy>
    {
    }

    public class knowAward : config.CSVTable<knowAward, int, cfg.knowAward>
    {
    }

    public class gmapdef : config.CSVTable<gmapdef, int, cfg.gmapdef>
    {
    }
}
