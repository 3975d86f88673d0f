/*
 * Int-keyed table of cfg.resist rows; all behaviour is inherited from config.CSVTable.
 */
namespace garderel.tab
{
    public class resist : config.CSVTable<resist, int, cfg.resist>
    {
    }
}
