/*
 * Builds the hero list a player can pick from in the tavern. It starts with the free heroes for
 * the room's current weekday, then adds the player's own soldiers whose obj type is 2. Outside
 * Machine maps the list is shuffled per player, and it is then cut to Global.fight.tavern entries.
 * Each entry is flagged valid only when the room has not already used that hero. The shuffle seed
 * mixes the room seed with the player id, so the same inputs give the same order.
 */
using config;
using garderel.cfg;
using garderel.vellabex;
using garderel.tab;
using System.Collections.Generic;
using Util;

namespace garderel
{
    public class FETavern
    {
        public struct Hero
        {
            public int mId;
            public int skinIdx;
            public bool valid;
        }

        public void Initialize()
        {
        }
        public List<Hero> GetHeros(FEPlayerPlace player)
        {
            // The weekday wraps over the configured free lists; for example, dayOfWeek 9 with 7
            // lists picks index 2.
            var iWeek = player.room.dayOfWeek % player.room.mapCfg.heroFreeIds.Length;
            var freeId = player.room.mapCfg.heroFreeIds[iWeek]; // hero_free
            var free = CSingleton<garderel.tab.heroFree>.Inst().Find(freeId);

            var ret = new List<Hero>(player.pdp.soldiers.Count + free.heroIds.Length);
            // 基础英雄
            for (var i = 0; i < free.heroIds.Length; ++i)
            {
                var mId = free.heroIds[i];
                // The free list may repeat an id, so each hero is added only once.
                if (!ret.Exists(it => it.mId == mId))
                    ret.Add(new Hero { mId = mId, skinIdx = 0, valid = true });
            }
            // 自身英雄
            for (var i = 0; i < player.pdp.soldiers.Count; ++i)
            {
                var hero = player.pdp.soldiers[i];
                var mCfg = CSingleton<garderel.tab.obj>.Inst().Find(hero.mId);
                if (mCfg.type != 2) continue; // 不是英雄的都不能进天官赐福
                // An owned hero that is also free replaces the free entry, keeping its position
                // but taking the owned skin.
                var heropos = ret.FindIndex(it => it.mId == hero.mId); // 也可能有英雄的重复
                if (heropos >= 0)
                    ret[heropos] = new Hero { mId = hero.mId, skinIdx = hero.skinIdx, valid = true };
                else
                    ret.Add(new Hero { mId = hero.mId, skinIdx = hero.skinIdx, valid = true });
            }

            // shuffle
            if (player.room.gmapdef.type != Global.Machine)
            {
                var shuffleRand = new FastRandom((uint)(player.room.randSeed + player.uId));
                shuffleRand.Shuffle(ret);
            }

            // shadow copy
            var ret1 = new List<Hero>(Global.fight.tavern);
            for (var i = 0; i < Global.fight.tavern; ++i)
            {
                // Hero is a struct, so setting valid changes only this copy and ret keeps its
                // flags.
                var retDot = ret[i];
                retDot.valid = !player.room.IsHeroUsed(retDot.mId);
                ret1.Add(retDot);
            }

            return ret1;
        }

    }
}
