/*
 * Static-object base that adds no members to its attack-object base.
 */
namespace garderel
{
    public abstract class IStaticObj : IAttackObj
    {
    }
}
