/*
 * Marks a deferred hit that exposes its skill config, the entities it targets and whether it is
 * physical.
 */
using garderel.cfg;
using System.Collections.Generic;
using garderel.simulate;

namespace garderel
{
    internal interface _HitResult : IDelayCall
    {
        skill skiCfg { get; }
        List<EntityId> targets { get; }
        bool isPhysic { get; }
    }
}
