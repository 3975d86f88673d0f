/*
 * Memberless table classes, each tying a table to an int-keyed row type so that config.CSVTable
 * supplies all loading and lookup; CSVTableManager registers each one by its class name.
 */
namespace garderel.tab
{
    public class hangUp : config.CSVTable<hangUp, int, cfg.hangUp>
    {
    }

    public class hangUpEvent : config.CSVTable<hangUpEvent, int, cfg.hangUpEvent>
    {
    }

    public class hangUpLog : config.CSVTable<hangUpLog, int, cfg.hangUpLog>
    {
    }

    public class mail : config.CSVTable<mail, int, cfg.mail>
    {
    }

    public class skin : config.CSVTable<skin, int, cfg.skin>
    {
    }

    /// <summary>
    /// Binds to a row type named Tts, written without the cfg prefix its neighbours use.
    /// </summary>
    public class tts : config.CSVTable<tts, int, Tts>
    {
    }

    public class jiban : config.CSVTable<jiban, int, cfg.jiban>
    {
    } 
    public class revent : config.CSVTable<revent, int, cfg.revent>
    {
    } 
    public class heroFree : config.CSVTable<heroFree, int, cfg.heroFree>
    {
    }

    public class recommend : config.CSVTable<recommend, int, cfg.recommend>
    {
    }
}
